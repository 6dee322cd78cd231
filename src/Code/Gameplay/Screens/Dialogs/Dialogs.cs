/*
 * Builds the game's pop-up dialogs as static factory calls. Each method passes localized title and
 * body text from LangLibrary, an art key, a red-style flag, the caller's handler and an optional
 * sound path to a dialog type's Create, then adjusts the result. Several factories read a one-shot
 * tutorial flag on RealPlayer, clear it and queue a tutorial step on the dialog layer, so that
 * step is queued at most once per flag. Wildfire and Plague add close handlers that bump player
 * counters, and PopularPassion and WarVictory attach confetti through LoadConfetti.
 */
using static Alpha.Player;
using ralnoBex.InAppPurchases;
using UnityEngine;

public static class Dialogs
{
	public static YesNoDialog FbLogout(DialogHandler result)
	{
		YesNoDialog yesNoDialog = YesNoDialog.Create(LangLibrary.GetText("Logout.Title"), LangLibrary.GetText("Logout.Text"), "FbLogout", isRed: false, result, null);
		// The labels are crossed: YesButton shows the "Dialog.No" text and NoButton the
		// "Dialog.Yes" text.
		yesNoDialog.YesButton.Text = LangLibrary.GetText("Dialog.No");
		yesNoDialog.NoButton.Text = LangLibrary.GetText("Dialog.Yes");
		// DefaultCloseAnswer is the answer sent when the dialog is closed without a button choice.
		yesNoDialog.DefaultCloseAnswer = DialogResult.Positive;
		
		return yesNoDialog;
	}

	public static YesNoDialog PopularPassion(Faction faction, DialogHandler result, int who = -1)
	{
		// The default who of -1 is passed through to GetPassionText unchanged.
		YesNoDialog yesNoDialog = YesNoDialog.Create(LangLibrary.GetText("Passion.Title"), LangLibrary.GetPassionText(faction, who), "Passion", isRed: false, result, "Audio/SFX/crowd_demonstration");
		yesNoDialog.DefaultCloseAnswer = DialogResult.Positive;
		LoadConfetti(yesNoDialog);
		// The flag is cleared before the step is queued, so later passion dialogs skip the
		// tutorial.
		if (RealPlayer.PassionTutorial)
		{
			RealPlayer.PassionTutorial = false;
			TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Passion"), LangLibrary.GetTutorial("mm_tutorial_22"));
			// The tutorial is put on the dialog's layer so it shows with the open dialog.
			TutorialControl.Instance.Layer = Dialog.LAYER;
		}
		
		return yesNoDialog;
	}

	public static YesNoDialog UseConsul(DialogHandler result)
	{
		return YesNoDialog.Create(LangLibrary.GetText("Consul.UseTitle"), LangLibrary.GetText("Consul.UseText"), "UseConsul", isRed: false, result, "Audio/SFX/use_hint");
	}

	public static OkDialog StartWar(DialogHandler result)
	{
		OkDialog okDialog = OkDialog.Create(LangLibrary.GetText("War.Title"), LangLibrary.GetText("War.Text"), "War", isRed: true, result, "Audio/SFX/event_war_start");
		if (RealPlayer.WarTutorial)
		{
			RealPlayer.WarTutorial = false;
			TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.War"), LangLibrary.GetTutorial("mm_tutorial_23"));
			TutorialControl.Instance.Layer = Dialog.LAYER;
		}
		
		return okDialog;
	}

	public static OkDialog WarDefeat(DialogHandler result)
	{
		OkDialog okDialog = OkDialog.Create(LangLibrary.GetText("War.DefeatTitle"), LangLibrary.GetText("War.DefeatText"), "Lose", isRed: true, result, "Audio/SFX/event_war_lost");
		// Shifts the art 10 units on y to fit this dialog's picture.
		okDialog.Art.transform.Translate(0f, 10f, 0f);
		
		return okDialog;
	}

	public static OkDialog WarVictory(DialogHandler result)
	{
		OkDialog okDialog = OkDialog.Create(LangLibrary.GetText("War.VictoryTitle"), LangLibrary.GetText("War.VictoryText"), "Victory", isRed: true, result, "Audio/SFX/event_war_won");
		
		LoadConfetti(okDialog);
		
		return okDialog;
	}

	public static OkDialog Wildfire(DialogHandler result)
	{
		OkDialog okDialog = OkDialog.Create(LangLibrary.GetText("Wildfire.Title"), LangLibrary.GetText("Wildfire.Text"), "Wildfire", false, result, "Audio/SFX/event_disaster");
		okDialog.Art.transform.Translate(0f, 20f, 0f);
		// The counter goes up when the dialog closes, not when it is built, so a dialog that is
		// never closed is not counted.
		okDialog.OnCloseHandler += delegate
		{
			RealPlayer.Wildfires++;
		};
		if (RealPlayer.WildfireTutorial)
		{
			RealPlayer.WildfireTutorial = false;
			TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Wildfire"), LangLibrary.GetTutorial("mm_tutorial_30"));
			TutorialControl.Instance.Layer = Dialog.LAYER;
		}
		
		return okDialog;
	}

	public static OkDialog Plague(DialogHandler result)
	{
		OkDialog okDialog = OkDialog.Create(LangLibrary.GetText("Plague.Title"), LangLibrary.GetText("Plague.Text"), "Plague", false, result, "Audio/SFX/event_epidemic");
		okDialog.OnCloseHandler += delegate
		{
			RealPlayer.Plagues++;
		};
        if (RealPlayer.PlagueTutorial)
        {
            RealPlayer.PlagueTutorial = false;
            // Plague uses the shared "Tutorial.Cataclysm" text with its own tutorial image.
            TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Cataclysm"), LangLibrary.GetTutorial("mm_tutorial_25"));
            TutorialControl.Instance.Layer = Dialog.LAYER;
        }

        
		return okDialog;
	}

	public static PurchaseDialog BuyConsul(DialogHandler result)
	{
		// Priced in Stars at 100 with a multiplier of 1.
		return PurchaseDialog.Create(LangLibrary.GetText("Consul.BuyTitle"), LangLibrary.GetText("Consul.BuyText"), "BuyConsul", isRed: true, result, PurchaseButton.Resource.Stars, 100, 1);
	}

	public static PurchaseDialog BuyMoney(int multiplier, DialogHandler result)
	{
		// Example: multiplier 3 shows a "+" label for FormatMoney(3000000) and sets the cost to
		// 150 Stars.
		PurchaseDialog purchaseDialog = PurchaseDialog.Create(LangLibrary.GetText("NoMoney.Title"), LangLibrary.GetText("NoMoney.Text"), "NoMoney", isRed: true, result, PurchaseButton.Resource.Stars, 50, multiplier);
		purchaseDialog.Art.transform.Translate(0f, -50f, 0f);
		KText kText = new GameObject("Bonus").AddComponent<KText>();
		// The bonus label is a child of the art, so it moves with the art shift above.
		kText.transform.parent = purchaseDialog.Art.transform;
		kText.transform.localPosition = new Vector3(0f, 30f, -4f);
		kText.Layer = purchaseDialog.Layer;
		kText.FontPath = "Fonts/RALXB";
		kText.FontSize = 60;
		kText.Text = "+" + Help.FormatMoney(1000000 * multiplier);
		kText.Color = Palette.BrightYellow;
		kText.Load();
		kText.Label.Effect = TextLabel.TextEffect.Outline;
		kText.Label.OutlineSize = 3f;
		kText.Label.OutlineColor = Palette.DarkDialogRed;

		// The cost is set again here as 50 × multiplier, matching the base price passed to Create.
		purchaseDialog.BuyButton.UpdateCost(50 * multiplier);
		
		return purchaseDialog;
	}

	public static PurchaseDialog BuySecurity(DialogHandler result)
	{
		PurchaseDialog purchaseDialog = PurchaseDialog.Create(LangLibrary.GetText("Security.BuyTitle"), LangLibrary.GetText("Security.BuyText"), "BuySecurity", isRed: true, result, PurchaseButton.Resource.Stars, 50, 1);
		purchaseDialog.Art.transform.Translate(0f, -60f, 0f);
		
		return purchaseDialog;
	}

	public static BrokersBoardDialog BrokersBoardUpgrade(BrokersBoard.Level current, BrokersBoard.Level next, DialogHandler result)
	{
		return BrokersBoardDialog.Create(current, next, result);
	}

	public static AchievementDialog Achievement(Alpha.Achievement achievement, DialogHandler result)
	{
		return AchievementDialog.Create(achievement, result);
	}

	public static ExitGameDialog ExitGame(DialogHandler result)
	{
		return ExitGameDialog.Create(result);
	}

	public static GameOverDialog GameOver(bool playSfx, GameEnding reason, Faction faction = null)
	{
		GameOverDialog gameOverDialog = GameOverDialog.Create(playSfx, reason, faction);
		gameOverDialog.Art.transform.Translate(0f, -5f, 0f);
		
		return gameOverDialog;
	}

	public static WaitingDialog Waiting(DialogHandler result)
	{
		return WaitingDialog.Create(result);
	}

	public static NpcDialog HistoricalPerson(int npc, DialogHandler result)
	{
		// The tutorial step is queued before the NPC dialog is created.
		if (RealPlayer.NpcTutorial)
		{
			RealPlayer.NpcTutorial = false;
			TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Npc"), LangLibrary.GetTutorial("mm_tutorial_32"));
			TutorialControl.Instance.Layer = Dialog.LAYER;
		}
		

		return NpcDialog.Create(npc, result);
	}

	public static FunTextDialog FunText(string text, bool delayed, int cost, DialogHandler result)
	{
		return FunTextDialog.Create(text, delayed, cost, result);
	}

	public static FullVersionDialog FullVersion(DialogHandler result)
	{
		return FullVersionDialog.Create(result);
	}

	/// <summary>
	/// Subscribes to OnOpened so confetti starts when the dialog opens rather than when it is
	/// built.
	/// </summary>
	private static void LoadConfetti(Dialog dlg)
	{
		dlg.OnOpened += delegate
		{
			Confetti.Show();
		};
	}
}
