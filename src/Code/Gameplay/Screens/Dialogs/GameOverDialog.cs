/*
 * End-of-game popup. Create turns the GameEnding into one key used for the localized text, the art
 * in the Endings atlas and the ending sound, and its handler calls Help.EndGame with that key.
 * Load(reason) enlarges the panel, adds a backdrop and a "why" button, and counts the Anarchy
 * achievement once per session. The why button opens a LostReasonDialog on top, and closing it
 * closes this dialog with Cancel.
 */
using UnityEngine;

public class GameOverDialog : PopupDialog
{
	public KSpriteButton WhyButton;

	private GameEnding _reason;

	public static GameOverDialog Create(bool playSfx, GameEnding reason, Faction faction)
	{
		GameOverDialog gameOverDialog = new GameObject("GameOver").AddComponent<GameOverDialog>();
		gameOverDialog.SetCustomArtAtlas("Atlases/Endings/Endings");
		// Reasons not listed below keep the empty key.
		string text = string.Empty;
		switch (reason)
		{
		case GameEnding.RedZone:
			text = "RedZone" + faction.KeyName;
			break;
		case GameEnding.NotEnoughMoney:
			// Next(7) yields 0–6, formatted as "NoMoney00" to "NoMoney06", so one of seven endings
			// is picked at random.
			text = "NoMoney" + Help.Random.Next(7).ToString("00");
			break;
		case GameEnding.AssassinationAttempt:
			text = "Assassination";
			break;
		case GameEnding.WarLost:
			text = "WarLost";
			break;
		case GameEnding.TooPowerfullFaction:
			text = "Overpowered" + faction.KeyName;
			break;
		}
		gameOverDialog.Load(LangLibrary.GetText("Revolution.Title"), LangLibrary.GetText("Ending." + text), text, isRed: false, delegate
		{
			Help.EndGame(text);
		}, "Audio/SFX/Endings/" + text, true);
		gameOverDialog.Load(reason);
		
		return gameOverDialog;
	}

	private void Load(GameEnding reason)
	{
		_reason = reason;
		// The size is set before the base Load builds the rest of the layout.
		Back.Size = new Vector2(588f, 800f);
		Text.MaxWidth = 545f;
		KSprite kSprite = new GameObject("Back").AddComponent<KSprite>();
		kSprite.transform.parent = Art.transform;
		kSprite.gameObject.layer = LAYER;
		// z 0.05 puts the backdrop just behind the art.
		kSprite.transform.localPosition = new Vector3(0f, 0f, 0.05f);
		kSprite.Load("Atlases/Endings/Endings", "Back");
		WhyButton = new GameObject("WhyButton").AddComponent<KSpriteButton>();
		WhyButton.transform.parent = Back.transform;
		WhyButton.Layer = LAYER;
		WhyButton.transform.localPosition = new Vector3(0f, -275f, -0.1f);
		WhyButton.CollectionPath = "Atlases/Dialogs/Dialogs";
		WhyButton.NormalSpritePath = "HintButton";
		WhyButton.Load();
		WhyButton.OnPressed += LoadReasonsMessage;
		// The Defeated flag makes the achievement count only the first game over in a session.
		if (!GameSession.Current.Defeated)
		{
			GameSession.Current.Defeated = true;
			AchievementProgress.IncreaseBy(Achievements.Anarchy);
		}
		Load();
		// The close button is added after the base Load has built the panel.
		LoadCloseButton(Palette.DarkBack);
	}

	private void LoadReasonsMessage(object sender, System.EventArgs e)
	{
		// isClosing blocks a second reasons panel and marks this dialog as closing while it is
		// shown.
		if (!isClosing)
		{
			isClosing = true;
			GameObject whyContainer = new GameObject("WhyContainer");
			whyContainer.transform.parent = transform;
			// z -5 places the reasons panel in front of this dialog.
			whyContainer.transform.localPosition = new Vector3(0f, 0f, -5f);
			LostReasonDialog lostReasonDialog = new GameObject("LostReason").AddComponent<LostReasonDialog>();
			lostReasonDialog.Load(_reason, delegate
			{
				OnCloseHandler(DialogResult.Cancel);
			});
			lostReasonDialog.transform.parent = whyContainer.transform;
			lostReasonDialog.AnimateIn();
			lostReasonDialog.Callback += delegate
			{
				// The container, and the panel in it, is destroyed when lostReasonDialog raises
				// Callback.
				Object.Destroy(whyContainer);
			};
		}
	}
}
