/*
 * Draws a faction's reputation row for war: the base report in a dark color, half-transparent
 * weapon sprites for the unfilled slots up to ten, and a war icon. CreateStatusIcon gets true only
 * on the turn the war started. Sprites are laid out left to right, sized from the first one.
 */
using UnityEngine;

public class WarReport : FactionReport
{
    protected override Color flipColor
    {
        get { return Palette.Darkness; }
    }

    protected override Color normalColor
    {
        get { return Color.white; }
    }

    public override void Load(Faction faction, Color color, int changes=0, bool live = true,bool isPassion = false)
    {
        // Gap between sprites used by every position computed in CreateCross. It is set before
        // base.Load and the slot loop so the spacing is already known.
        offset = 4;
        base.Load(faction, Palette.Darkness, changes, live,isPassion);
        this.changes.Color = Palette.NeutralRepLight;
        var lightRed = Palette.AlmostBlack;
        lightRed.a = 0.5f;
        // Fills slots from the current reputation up to nine, e.g. reputation 7 adds slots 7, 8
        // and 9. Each is pushed 0.01 along z. A reputation of 10 or more adds none.
        for (int i = faction.Reputation; i < 10; i++)
            CreateCross(i, lightRed).gameObject.transform.Translate(0, 0, 0.01f);

        CreateStatusIcon("WarIcon",GameSession.Current.Disasters.War.FirstTurn == GameSession.Current.Turns);
    }

    protected override KGUI CreateCross(int num, Color color, bool isGold = false, bool live=false)
    {
        // There are only ten slots, so a higher index produces no sprite and callers get null.
        if (num >= 10)
            return null;
        var c = new GameObject("W").AddComponent<KSprite>();
        c.transform.parent = xPanel.transform;
        c.Color = color;
        c.Load("Atlases/Gameplay/Gameplay", "WarWeapon");
        Items.Add(c);

        // xSize comes from the slot 0 sprite, so slot 0 must be created before any later positions
        // are computed.
        if (num == 0 && !isGold)
            xSize = c.Size;

        if (isGold)
        {
            if (Faction.Reputation > GameConst.REPUTATION_MAX_TWICE)
            {
                if (!live)
                {
                    // When reputation exceeds REPUTATION_MAX_TWICE, the gold row fits the width of
                    // nine steps into Reputation minus 11 gaps. Example: xSize.x 20, offset 4,
                    // reputation 20 gives 216/9 - 20 = 4, a step of 24. Reputation 29 gives 216/18
                    // - 20 = -8, a step of 12, so sprites overlap.
                    float diffWidth = ((xSize.x + offset) * 9) / (Faction.Reputation - 10 - 1) - xSize.x;
                    c.transform.localPosition = new Vector3(num * (xSize.x + diffWidth), -xSize.y - offset * 0.5f, 0);
                }
                else
                    c.transform.localPosition = new Vector3(9 * (xSize.x + offset), -xSize.y - offset * 0.5f, 0);
            }
            else
                c.transform.localPosition = new Vector3(num * (xSize.x + offset), -xSize.y - offset * 0.5f, 0);
        }
        else
            c.transform.localPosition = new Vector3(num * (xSize.x + offset), 0, 0);

        return c;
    }
}
