/*
 * Builds a vertical table with one report row per faction in the current game session, then flips
 * the rows in and out. Create must run first: it fills the row array that the indexer, Length and
 * both animation methods read. Rows are stacked downward in faction order. The army row uses the
 * war variant while a war is active.
 */
using Alpha;
using UnityEngine;

public class ReportTable : UnityObject
{
    private FactionReport[] _items;

    public FactionReport this[int i]
    {
        get
        {
            return _items[i];
        }
        set
        {
            _items[i] = value;
        }
    }

    public int Length
    {
        get
        {
            return _items.Length;
        }
    }

    /// <summary>
    /// Comes from the session's faction count, not from the rows, so it has a value even before
    /// Create runs.
    /// </summary>
    public int Height
    {
        get
        {
            return FactionReport.Height * GameSession.Current.Factions.Length;
        }
    }

    /// <summary>
    /// Gives 0 before Create, where Length would fail on the null array.
    /// </summary>
    public int Count
    {
        get
        {
            return _items == null ? 0 : _items.Length;
        }
    }

    public void Create(Faction passionFaction, int[] changes, bool live = true)
    {
        _items = new FactionReport[GameSession.Current.Factions.Length];
        for (int i = 0; i < _items.Length; i++)
        {
            var faction = GameSession.Current.Factions.Ordered(i);
            if (GameSession.Current.Disasters.War.IsActive && ReferenceEquals(faction, GameSession.Current.Factions.Army))
            {
                _items[i] = new GameObject(i.ToString()).AddComponent<WarReport>();
            }
            else
            {
                _items[i] = new GameObject(i.ToString()).AddComponent<FactionReport>();
            }
            _items[i].transform.parent = transform;
            // Row i sits i row-heights below the table's origin and slightly in front of it.
            _items[i].transform.localPosition = new Vector3(0f, FactionReport.Height * -i, -0.1f);

            // Row colours alternate, even rows transparent white and odd rows sandy. The change
            // value is looked up through Factions.ORDER[i]; a null changes array gives 0. Only the
            // row whose faction is the same instance as passionFaction is highlighted.
            _items[i].Load(faction, i % 2 == 0 ? Palette.WhiteTransparent : Palette.SandyBack, changes == null ? 0 : changes[Factions.ORDER[i]], live, passionFaction != null && ReferenceEquals(passionFaction, faction));
        }
    }

    public void AnimateIn(float delay)
    {
        for (int i = 0; i < _items.Length; i++)
        {
            // For example, with delay 0.1 row 0 starts at 0.2 and row 1 at 0.3.
            Animations.HorizontalFlipIn(_items[i], delay * (i + 2));
        }
    }

    public void AnimateOut(float delay)
    {
        // Runs from the bottom row up, and j counts from 0, so the last row starts at once.
        for (int i = _items.Length - 1, j = 0; i >= 0; i--, j++)
        {
            Animations.HorizontalFlipOut(_items[i], delay * j);
        }
    }
}
