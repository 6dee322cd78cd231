/*
 * Shows a historical person with art from the NPC atlas. The text is the person's description once
 * unlocked, or a generic new-person text before that. For a locked person the override adds a
 * crystals badge showing GameConst.NPC_BONUS. On open it plays a crystal puff toward the coin
 * counter and adds the bonus to StarCoins when the puff finishes.
 */
using static Alpha.Player;
using UnityEngine;

public class NpcDialog : OkDialog
{
	private bool _npcUnlocked;

	private KSprite _crystals;

	public static NpcDialog Create(int npc, DialogHandler result)
	{
		NpcDialog npcDialog = new GameObject("NpcDialog").AddComponent<NpcDialog>();
		npcDialog.SetCustomArtAtlas("Atlases/NPC/NPC");
		// Stored before Load runs, because the Load override reads it to choose the layout.
		npcDialog._npcUnlocked = RealPlayer.GetNpcUnlocked(npc);
		npcDialog.Load(LangLibrary.GetText("Person." + npc), npcDialog._npcUnlocked ? LangLibrary.GetText("Person.About" + npc) : LangLibrary.GetText("Persons.NewText"), npc.ToString(), isRed: false, result, "Audio/SFX/historic_figure_appear");
		npcDialog.Load();
		
		return npcDialog;
	}

	public override void Load()
	{
		base.Load();
		// Raises the art 170 units for the portrait layout.
		Art.transform.Translate(0f, 170f, 0f);
		if (!_npcUnlocked)
		{
			// Raises the text 40 units to make room for the crystals badge below.
			Text.transform.Translate(0f, 40f, 0f);
			_crystals = new GameObject("Crystals").AddComponent<KSprite>();
			_crystals.transform.parent = Back.transform;
			_crystals.Layer = LAYER;
			_crystals.transform.localPosition = new Vector3(0f, -165f, -0.1f);
			_crystals.Load("Atlases/Dialogs/Dialogs", "tokensBundle1");
			KText kText = new GameObject("Count").AddComponent<KText>();
			kText.gameObject.layer = LAYER;
			kText.transform.parent = _crystals.transform;
			kText.transform.localPosition = new Vector3(50f, 0f, -4f);
			kText.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
			kText.FontPath = "Fonts/RALXB";
			kText.FontSize = 42;
			kText.Color = Palette.Blue;
			kText.Text = GameConst.NPC_BONUS.ToString("+0");
			kText.Load();
			OnOpened += delegate
			{
				// The bonus is added in the puff's completion callback, so StarCoins change only
				// after the animation ends.
				MoneyPuff.Show(MoneyPuff.Types.Crystals, 3, Help.Translate(_crystals.transform.position, 0f, 0f, -5f), Gameplay.Instance.CoinsPosition, 0f, delegate
				{
					RealPlayer.StarCoins += GameConst.NPC_BONUS;
				});
			};
		}
	}
}
