/*
 * Shows the audience screen: a header, one FactionButton per faction of the current session, and a
 * reputation hint. Picking a faction locks input, flips the other cards out, card-flips the chosen
 * one and then opens its splash through Gameplay; Close flips all cards out without a choice. Load
 * also registers this as Gameplay's root control, sets the session state to Audience and may show
 * a staged interstitial after one second.
 */
using System;
using Alpha;
using UnityEngine;
using TouchScript.Gestures;

public class AudienceFactions : KGUI, IGameState
{
	public const Int32 X_MARGIN = 2;
	public const Int32 Y_MARGIN = 10;
	private const Int32 IN_ROW = 3;
	
	private ConsulHeader _header;
	private FactionButton[] _items;
	private KSprite _repHint;
	public System.Action OnPreviewClose;
	
	public override void
	Load()
	{
		_header = new GameObject("Header").AddComponent<ConsulHeader>();
		_header.transform.parent = transform;
		_header.transform.localPosition = new Vector3(0, 300, -2);
		_header.Text = LangLibrary.GetText("Game.Audience");
		_header.Load();
		
		_items = new FactionButton[GameSession.Current.Factions.Length];
		
		float x = 0;
		int i = 0, c = 0;
		while (i < GameSession.Current.Factions.Length) {
			Faction faction = GameSession.Current.Factions.Ordered(i);
			
			_items[i] = new GameObject(faction.Name).AddComponent<FactionButton>();
			_items[i].transform.parent = transform;
			_items[i].Load(faction, GameSession.Current.LastAudienceFaction == faction);
			
			// With more than three factions the first row sits half a button height plus margin
			// above centre and every later row the same distance below; with three or fewer there
			// is one row at y 0.
			float y = GameSession.Current.Factions.Length > IN_ROW ? _items[i].Size.y*0.5f + Y_MARGIN : 0;
			
			// c counts buttons in the current row; it is 0 only for the first button, since on a
			// row wrap it is reset and then incremented.
			if (c == 0) {
				if (GameSession.Current.Factions.Length <= IN_ROW && 
				    GameSession.Current.Factions.Length % 2 == 0 || 
				    GameSession.Current.Factions.Length > IN_ROW && i == 0) {
					// When N-3 is even (e.g. 5) the row starts half a button left of centre;
					// otherwise the first button is centred. C# % keeps the sign, so N=2 gives -1
					// and a centred start.
					x = (GameSession.Current.Factions.Length - IN_ROW) % 2 == 0 ? 
										_items[i].Size.x * -0.5f - X_MARGIN : 
										0;
				}
			} else if (c == IN_ROW) {
				c = 0;
				
				// Last row compensation is required (general version)
				if ((GameSession.Current.Factions.Length - IN_ROW) % 2 == 0) 
					x = _items[i].Size.x*-0.5f - X_MARGIN;
				else
					x = 0;
			} else {
				// Buttons alternate around centre: a left x mirrors to the right, a right or zero
				// x steps one width plus 2*X_MARGIN further left. Example N=6: row one at 0,
				// -(w+4), w+4, and row two the same.
				if (x < 0)
					x = -x;
				else
					x = -x - _items[i].Size.x - X_MARGIN*2;
			}
			
			// Any faction with an active Attempt disorder brings up the security button unless
			// security was bought.
			if (faction.ActiveDisorder != null && faction.ActiveDisorder.Type == Disorder.Types.Attempt && !GameSession.Current.SecurityBought) 
				Gameplay.Instance.ShowSecurityButton ();
			
			_items[i].transform.localPosition = new Vector3(x, i < IN_ROW ? y : -y, 0);
			_items[i].OnPressed += (sender, e) => {
				// Buttons and touch are disabled before the flip so a second press cannot start
				// another pick.
				DisableAllButtons ();
				
				SceneController.Instance.TouchEnabled = false;
				
				FactionButton btn = (FactionButton)sender;
				btn.State = KButton.States.Disabled;
				
				if(OnPreviewClose != null)
					OnPreviewClose();
				
				AchievementProgress.IncreaseBy(Achievements.Thinker, 1);
				
				// The splash opens only after the chosen card's flip completes, just before this
				// view is destroyed.
				Destroy(btn, () => {
					Gameplay.Instance.ShowSplash(btn.Faction, btn.Icon);
				});
			};
				
			i++;
			c++;
		}
		
		_repHint = new GameObject ("RepHint").AddComponent<KSprite> ();
		_repHint.transform.parent = transform;

		Color repHintColor = Palette.DarkBack;
		// The hint starts fully transparent and AnimateIn fades it in.
		repHintColor.a = 0;
		_repHint.Color = repHintColor;
		
		_repHint.Load ("Atlases/Gameplay/Gameplay", "RepHint");
		FixHintPosition ();
		
		_repHint.gameObject.AddComponent<BoxCollider2D> ().size = Help.TouchAreaMinSize;

		// Holding the hint shows reputation on every button and releasing hides it; both handlers
		// act only when the gesture reaches Ended.
		_repHint.gameObject.AddComponent<PressGesture> ().StateChanged += (sender, e) => {
			if (e.State != Gesture.GestureState.Ended)
				return;

			for (int j = 0; j < _items.Length; j++)
				_items[j].ShowReputation();
		};
		
		_repHint.gameObject.AddComponent<ReleaseGesture> ().StateChanged += (sender, e) => {
			if (e.State != Gesture.GestureState.Ended)
				return;

			for (int j = 0; j < _items.Length; j++)
				_items[j].HideReputation();
		};
		
		base.Load();
		
		Gameplay.Instance.CentralButton.SetType(CentralButton.Types.Stuff);
		Gameplay.Instance.RootControl = this;
		
		GameSession.Current.State = GameSession.States.Audience;

		AnimateIn ();

		AdHelper.ShowStagedInterstitial(1);
	}

	private void AnimateIn() {
		_repHint.RunAction(new ActionOpacityTo (1, 0.4f));
		
		for (int i = 0; i < _items.Length; i++) {
			if (i == 0) {
				// Touch comes back when the first button's flip-in ends.
				System.Action callback = () => {
					SceneController.Instance.TouchEnabled = true;
				};
				
				Animations.VerticalFlipIn (_items[i], null, callback, 1);
			} else
				Animations.VerticalFlipIn (_items[i]);
		}
	}

	public void
	DisableAllButtons() {
		// The last audience faction's button is left untouched here.
		for (int i = 0; i < _items.Length; i++)
			if (_items[i].Faction != GameSession.Current.LastAudienceFaction)
				_items[i].State = KButton.States.Disabled;
	}
		
	public void
	EnableAllButtons() {
		// Jailed factions (Jailed above 0) and the last audience faction stay disabled.
		for (int i = 0; i < _items.Length; i++)
			if (_items[i].Faction != GameSession.Current.LastAudienceFaction && _items[i].Faction.Jailed <= 0)
				_items[i].State = KButton.States.Normal;
	}

	public void FixHintPosition() {
		// The hint sits 20 pixels lower when no-ads is purchased.
		_repHint.transform.localPosition = new Vector3 (-230, 
		                                                Alpha.Player.RealPlayer.IsNoAdsPurchased ? -280 : -260, 
		                                                -0.1f);
	}
	
	/// <summary>
	/// Overload taking a FactionButton; the Destroy(gameObject) inside calls Unity's Object.Destroy
	/// and removes the whole view once the chosen card has flipped.
	/// </summary>
	private void
	Destroy(FactionButton target, System.Action callBack = null)
	{
		Gameplay.Instance.DestroyAdditionalButton (false);
		target.StopAllActions();
		
		_header.AnimateOut();

		foreach (FactionButton btn in _items) {
			if (btn != target)
				Animations.VerticalFlipOut (btn, null, SoundManager.Instance.GetClip (Audio.FlipSfx));
		}
				
		Animations.CardFlip (target, 0.5f,
				() => {
					if (callBack != null) 
						callBack ();
				
					Destroy (gameObject);
				}, () => {
					if (target.Status != null)
						target.Status.gameObject.SetActive (false);
					
					SoundManager.Instance.PlaySfx ("Audio/SFX/ui_icon_big_fold", false);
				});
		
		_repHint.RunAction (new ActionOpacityTo (0, 0.4f));
	}

	public override void Close(System.Action callBack) {
		Gameplay.Instance.DestroyAdditionalButton (false);

		_header.AnimateOut ();
		
		// A random index below _items.Length picks which flip-out carries the completion callback;
		// the others flip without one.
		int variation = Help.Random.Next (0, _items.Length);
		FactionButton target = _items [variation];
		AudioClip flipSfx = SoundManager.Instance.GetClip (Audio.FlipSfx);

		for (int i = 0; i < _items.Length; i++) {
			if (i != variation)
				Animations.VerticalFlipOut (_items [i], null, flipSfx);
		}

		Animations.VerticalFlipOut (target, 0.5f, flipSfx, () => {
			if (callBack != null)
				callBack();

			// RootControl is cleared only if no other control has replaced this one.
			if (Gameplay.Instance.RootControl == this)
				Gameplay.Instance.RootControl = null;

			Destroy (gameObject);
		});

		_repHint.RunAction (new ActionOpacityTo (0, 0.4f));
	}
	
	/// <summary>
	/// Nothing is stored; LoadState rebuilds the screen from GameSession.Current through Load.
	/// </summary>
	public void SaveState(GameSession session) {
	}
	
	public void LoadState(GameSession session) {
		Load ();
	}
}
