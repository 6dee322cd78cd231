/*
 * Offers the paid no-ads unlock in an animated popup. Load builds the background, the message, a
 * buy button with a "+50" gems label and a close button, hooks the caller's handler to
 * OnCloseHandler, then runs the base Load. A buy press locks the UI and starts the IAP_NoAds
 * purchase. Its callback unlocks the UI and closes with Positive only on success, so a failed
 * purchase leaves the dialog open. LockInterface and UnlockInterface key on _indicator being null,
 * so repeated calls do nothing.
 */
using UnityEngine;
using ralnoBex.InAppPurchases;

public class FullVersionDialog : BaseAnimationDialog
{
	private KSprite _back;

	private KText _text;

	private KSlicedButton _okButton;

	private KSpriteButton _closeButton;

	private UIWaitingIndicator _indicator;

	public static FullVersionDialog Create(DialogHandler result)
	{
		FullVersionDialog fullVersionDialog = new GameObject("FullVersionDialog").AddComponent<FullVersionDialog>();
		fullVersionDialog.Load(result);
		
		return fullVersionDialog;
	}

	private void Load(DialogHandler result)
	{
		// The background sprite is added to this dialog's own GameObject, not to a child.
		_back = gameObject.AddComponent<KSprite>();
		_back.Layer = LAYER;
		_back.transform.parent = transform;
		_back.transform.localPosition = new Vector3(0f, 0f, 0f);
		_back.Load("Atlases/Gameplay/Gameplay", "Dialog");
		_text = new GameObject("Text").AddComponent<KText>();
		_text.gameObject.layer = LAYER;
		_text.transform.parent = _back.transform;
		_text.transform.localPosition = new Vector3(0f, -47f, -2f);
		_text.FontPath = "Fonts/OfficinaSerifC-Bold";
		_text.FontSize = 42;
		_text.Color = Color.white;
		_text.Text = LangLibrary.GetText("Full.RemoveAds");
		// The text wraps at 75% of the background width.
		_text.MaxWidth = _back.Size.x * 0.75f;
		_text.Load();
		_okButton = new GameObject("OkButton").AddComponent<KSlicedButton>();
		_okButton.Layer = LAYER;
		_okButton.transform.localPosition = new Vector3(0f, -300f, -0.1f);
		_okButton.transform.parent = _back.transform;
		_okButton.CollectionPath = "Atlases/Dialogs/Dialogs";
		_okButton.NormalSpritePath = "GreenButton";
		_okButton.FontPath = "Fonts/OfficinaSerifC-Bold";
		_okButton.FontSize = 40;
		_okButton.TextColor = Palette.Darkness;
		_okButton.Text = LangLibrary.GetText("Full.Unlock");
		_okButton.OnPressed += OnBuyButtonPressed;
		_okButton.Load();
		// The size is set after Load, on the built button.
		_okButton.Size = new Vector2(360f, 106f);
		KSprite kSprite = new GameObject("CrystallsIcon").AddComponent<KSprite>();
		kSprite.transform.parent = _okButton.transform;
		kSprite.transform.localPosition = new Vector3(50f, 111f, -0.1f);
		kSprite.Layer = LAYER;
		kSprite.Load("Atlases/Gameplay/Gameplay", "Gems");
		KText kText = new GameObject("CrystallsText").AddComponent<KText>();
		kText.transform.parent = _okButton.transform;
		kText.transform.localPosition = new Vector3(-95f, 88f, -4f);
		kText.Layer = LAYER;
		kText.FontPath = "Fonts/RALXB";
		kText.FontSize = 50;
		// The "+0" format shows 50 as "+50".
		kText.Text = 50.ToString("+0");
		kText.Color = Color.white;
		kText.Load();
		// Both the close button and a successful purchase reach the caller through this handler.
		OnCloseHandler += result;
		openSfx = SoundManager.Instance.GetClip("Audio/SFX/screen_report_appear");
		_closeButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
		_closeButton.transform.parent = _back.transform;
		_closeButton.gameObject.layer = LAYER;
		_closeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		_closeButton.NormalSpritePath = "CloseButton";
		_closeButton.NormalColor = Palette.DarkDialogRed;
		_closeButton.Load();
		_closeButton.transform.localPosition = new Vector3(228f, 355f, -0.1f);
		_closeButton.OnPressed += delegate
		{
			// The close button reports DefaultCloseAnswer rather than a fixed result.
			OnCloseHandler(DefaultCloseAnswer);
		};
		Load();
	}

	private void OnBuyButtonPressed(object sender, System.EventArgs e)
	{
		// The lock comes first, so the button can't start a second purchase while the store flow
		// runs.
		LockInterface();
		uxIapManager.Instance.PurchaseProduct(uxAssembly.Instance.IAP_NoAds, delegate(object obj, IapEventArgs iapArgs)
		{
			UnlockInterface();
			// On failure only the unlock happens, and the dialog stays up for another try.
			if (iapArgs.IsSucceeded)
			{
				OnCloseHandler(DialogResult.Positive);
			}
		});
	}

	protected void LockInterface()
	{
		if (_indicator == null)
		{
			// Turns off touch input scene-wide until UnlockInterface turns it on again.
			Alpha.SceneController.Instance.TouchEnabled = false;
			_okButton.State = KButton.States.Disabled;
			_okButton.Label.gameObject.SetActive(value: false);
			_indicator = new GameObject("Waiting").AddComponent<UIWaitingIndicator>();
			_indicator.LayerId = Layer;
			_indicator.transform.parent = _okButton.transform;
			// The spinner sits 10 units below the hidden label, in its place on the button.
			_indicator.transform.localPosition = Help.Translate(_okButton.Label.transform.localPosition, 0f, -10f, 0f);
			_indicator.transform.localScale = new Vector3(1f, 1f, 1f);
			_indicator.Color = new Color(0f, 0f, 0f, 1f);
		}
	}

	protected void UnlockInterface()
	{
		if (_indicator != null)
		{
			Alpha.SceneController.Instance.TouchEnabled = true;
			_okButton.State = KButton.States.Normal;
			// _indicator is cleared after the destroy so a later LockInterface can build a new
			// one.
			Object.Destroy(_indicator.gameObject);
			_indicator = null;
			_okButton.Label.gameObject.SetActive(value: true);
		}
	}
}
