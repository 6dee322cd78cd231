/*
 * A single button that switches among three modes (Audience, Consul and Stuff), each with its own
 * sprite and press behaviour. In Stuff mode it also manages two companion buttons, castle and
 * gallery, which sit beside it under the same parent. Load builds the child sprites, the press
 * handler and the companions. SetType, Show and Hide then drive everything through
 * flip-out/flip-in animations, and the real mode change is applied only in the flip-out callback.
 * _isFlipping blocks presses during a transition, and _isHidden stops a hidden button or its
 * companions from flipping back in. Load must run first, because every other member touches
 * objects it creates.
 */
using UnityEngine;
using Alpha;
using System;
using Action = System.Action;

public class CentralButton : KSpriteButton
{
	public enum Types {Audience, Consul, Stuff}

	public bool NextTurn;

	/// <summary>
	/// -1 lies outside the enum and means no mode has been set yet. Show(bool) without force does
	/// nothing while _type is still negative.
	/// </summary>
	private Types _type = (Types)(-1);
	/// <summary>
	/// Holds the mode a running flip is heading to, so a repeated SetType for the same target
	/// during the animation is ignored.
	/// </summary>
	private Types _newType = (Types)(-1);
	private KSprite _icon;
	private KText _counter;
	private KSprite _fullStorage;
	public KSpriteButton CastleButton;
	public KSpriteButton GalleryButton;
    /// <summary>
    /// Set when a transition starts and cleared only when this button's flip-in completes; the
    /// press handler ignores presses while it is true.
    /// </summary>
    private bool _isFlipping;
    /// <summary>
    /// Set by Hide and cleared by both Show overloads. While true, SetType neither flips the
    /// companions in nor flips this button back in.
    /// </summary>
    private bool _isHidden;
    public int LastAudienceRegion = -1;

    /// <summary>
    /// Every state except Pressed is copied to both companions, so disabling or re-enabling this
    /// button does the same to them, but pressing it does not make them look pressed.
    /// </summary>
    public override KButton.States State 
    {
        get { return base.State;}

        set 
        { 
            base.State = value; 

            if (value != KButton.States.Pressed)
            {
                CastleButton.State = value;
                GalleryButton.State = value;
            }
        }
    }

	public void SetType (Types value, Action action = null)
	{
		// Requests for the current or the pending mode are dropped, so repeated calls don't
		// restart the animation.
		if (_type == value || _newType == value) return;
		
		_newType = value;
        _isFlipping = true;

        // Cancels this button's running actions so the new flip-out is not mixed with an earlier
        // flip.
        StopAllActions();

		if (value == Types.Stuff)
		{
			// From Castle.STEP turns on, the castle button is shown too and the gallery moves from
			// x = -90 to x = -150. In the flip-out callback this button likewise moves to 150
			// instead of 90.
			if (GameSession.Current.Turns >= Castle.STEP)
			{
				if (!CastleButton.gameObject.activeInHierarchy && 
                        !_isHidden)
				{
					CastleButton.gameObject.SetActive(true);
					CastleButton.StopAllActions();
					// The castle and gallery flip-ins use 0.4 and 0.5, so the two companions
					// appear one after the other.
					Animations.VerticalFlipIn(CastleButton, 0.4f);
				}

				GalleryButton.transform.localPosition = new Vector3(-150f, GalleryButton.transform.localPosition.y, GalleryButton.transform.localPosition.z);
			}
			else
			{
				GalleryButton.transform.localPosition = new Vector3(-90f, GalleryButton.transform.localPosition.y, GalleryButton.transform.localPosition.z);
			}

            if (!GalleryButton.gameObject.activeInHierarchy && 
                    !_isHidden)
            {
                GalleryButton.gameObject.SetActive(true);
                GalleryButton.StopAllActions();
                Animations.VerticalFlipIn(GalleryButton, 0.5f);
            }
		}
		else
		{
			// In any other mode the companions flip out and are deactivated only once their
			// animation ends.
			if (CastleButton.gameObject.activeInHierarchy)
			{
                CastleButton.StopAllActions();
				Animations.VerticalFlipOut(CastleButton, 0f, null, () => CastleButton.gameObject.SetActive(false));
			}

			if (GalleryButton.gameObject.activeInHierarchy)
            {
                GalleryButton.StopAllActions();
				Animations.VerticalFlipOut(GalleryButton, 0f, null, () => GalleryButton.gameObject.SetActive(false));
			}

		}
		
		// The mode switch happens when the flip-out finishes. The pending mode becomes current,
		// the sprite is refreshed, the consul badge shows only in Consul mode, and the
		// full-storage badge shows only in Stuff mode with a full board.
		Animations.VerticalFlipOut(this, 0f, null, 
				delegate
				{
					_type = _newType;
					SetSprite();
				    // SetSprite only changes the path, so the sprite is reloaded here, using the
				    // disabled path if the button is disabled.
				    _sprite.SetSprite(_data, _state == States.Disabled ? DisabledSpritePath : NormalSpritePath);
					_icon.gameObject.SetActive(value == Types.Consul);

                    bool full = BrokersBoard.IsFull;
                    _fullStorage.gameObject.SetActive(value == Types.Stuff && full);

					// Stuff mode puts this button at x = 150 once the castle is unlocked and at 90
					// before that. The other modes centre it at 0.
					if (value == Types.Stuff && GameSession.Current.Turns >= Castle.STEP)
					{
                        transform.localPosition = new Vector3(150f, transform.localPosition.y, transform.localPosition.z);
					}
					else if (value == Types.Stuff)
					{
                        transform.localPosition = new Vector3(90f, transform.localPosition.y, transform.localPosition.z);
					}
					else
					{
                        transform.localPosition = new Vector3(0f, transform.localPosition.y, transform.localPosition.z);
					}
		
					// Resetting to Normal also re-enables the companions through the State setter.
					// This happens before the caller's action runs.
					State = States.Normal;
					if (action != null) action.Invoke();

                    // If Hide ran during the flip-out, the flip-in is skipped and _isFlipping
                    // stays true until Show clears it.
                    if (_isHidden)
                        return;
		
					Animations.VerticalFlipIn(this, 0f, delegate
					{
						_isFlipping = false;
					});
				}
		);
	}

	public override void Load ()
	{
		NormalColor = Color.white;

		CollectionPath = "Atlases/Gameplay/Gameplay";
		NormalSpritePath = "BrokerButton";

		// The consul badge is offset to (50, -47) with a small negative z, and the counter text is
		// parented to it so they hide and show together.
		_icon = new GameObject("StatusBack").AddComponent<KSprite>();
		_icon.transform.parent = gameObject.transform;
		_icon.transform.localPosition = new Vector3(50, -47, -0.1f);
		_icon.Load("Atlases/Gameplay/Gameplay", "ConsulCounter");

		_counter = new GameObject("StatusText").AddComponent<KText>();
		_counter.transform.parent = _icon.gameObject.transform;
		_counter.FontPath = "Fonts/RALXB";
		_counter.HorizontalAlignment = TextLabel.HorizontalAlignment.Center;
		_counter.VerticalAlignment = TextLabel.VerticalAlignment.Center;
		_counter.FontSize = 40;
		_counter.Color = Color.black;
		_counter.transform.localPosition = new Vector3(0, 3, -4);
		_counter.Text = Alpha.Player.RealPlayer.Consul.ToString();
		_counter.Load();

		// The counter label is handed to a ConsulUpdater component added to this object.
		gameObject.AddComponent<ConsulUpdater>().Load(_counter);

        _fullStorage = new GameObject("FullStorage").AddComponent<KSprite>();
        _fullStorage.transform.parent = transform;
		_fullStorage.transform.localPosition = new Vector3(0f, 42f, -0.02f);

        // The full-storage badge starts hidden unless the board is already full. Update keeps it
        // in sync from then on.
        if (!BrokersBoard.IsFull)
        {
            _fullStorage.gameObject.SetActive(false);
        }

		_fullStorage.Load("Atlases/Gameplay/Gameplay", "BrokerFull");
		
		OnPressed += delegate(object sender, EventArgs args)
		{
            // Presses that arrive while a flip is running are dropped, so a half-finished mode
            // change can't be acted on.
            if (_isFlipping)
            {
                return;
            }

			switch (_type)
			{
				case Types.Stuff:
					// Stuff mode disables this button and turns off scene touch, closes the root
					// control, creates the brokers board in the close callback, and switches this
					// button to Audience.
					State = States.Disabled;
                    SceneController.Instance.TouchEnabled = false;
                    Gameplay.Instance.RootControl.Close(
						delegate
						{
							var broker = new GameObject("BrokersBoard")
									.AddComponent<BrokersBoard>();
							
							broker.transform.parent = Gameplay.Instance.transform;
							broker.Load();
						}
					);
					SetType(Types.Audience);
					break;
				case Types.Audience:
					// If a root control is open, it is closed before the audience starts.
					// Otherwise the castle is hidden and the audience starts at once with the
					// session's NeedToCheckEvents flag. In both cases this button then switches to
					// Stuff.
					State = States.Disabled;
                    SceneController.Instance.TouchEnabled = false;
					
					if (Gameplay.Instance.RootControl != null)
					{
						Gameplay.Instance.RootControl.Close(
							() => Gameplay.Instance.StartAudience()
						);
					}
					else
					{
						Gameplay.Instance.HideCastle();
						Gameplay.Instance.StartAudience(null, GameSession.Current.NeedToCheckEvents);
					}
					SetType(Types.Stuff);
					break;
				case Types.Consul:
                    // With consuls left, a confirmation dialog opens. On Okay it disables touch
                    // and this button, spends one consul, counts it as used, and advances the
                    // achievement.
                    if (Alpha.Player.RealPlayer.Consul > 0)
					{
						SceneController.Instance.DialogsPool.ShowDialog(
							Dialogs.UseConsul(delegate(DialogResult res)
							{
								if (res != DialogResult.Okay) return;

                                SceneController.Instance.TouchEnabled = false;
								
								State = States.Disabled;

                                Alpha.Player.RealPlayer.Consul--;
                                Alpha.Player.RealPlayer.ConsulUsed++;

                                AchievementProgress.IncreaseBy(Achievements.SorcerersApprentice);

                                // Runs only during the consul tutorial and not the question
                                // tutorial. It removes the hand, restores the quest control,
                                // unlocks an open question's buttons, ends the consul tutorial and
                                // queues two steps, the last one showing the quest button.
                                if (Alpha.Player.RealPlayer.IsConsulTutorial && !Alpha.Player.RealPlayer.IsQuestionTutorial)
                                {
                                    Animations.DestroyHand(TutorialHand.Instance);

                                    QuestControl.Instance.gameObject.SetActive(true);
                                    QuestControl.Instance.HideButtonImmediately();

                                    if (Gameplay.Instance.RootControl != null)
                                    {
                                        var qControl = Gameplay.Instance.RootControl as QuestionControl;

                                        if (qControl != null)
                                            qControl.UnlockButtons();
                                    }

                                    Alpha.Player.RealPlayer.IsConsulTutorial = false;

                                    TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.ConsulYay"),
                                        LangLibrary.GetTutorial("mm_tutorial_11"));
                                    TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.ThatIsAll"),
                                        LangLibrary.GetTutorial("mm_tutorial_15"), () =>
                                        {
                                            QuestControl.Instance.ShowButton(true);
                                        });
                                }
							})
						);
					}
                    else
					{
						// With no consuls, the buy dialog adds GameConst.CONSULS_IN_PACK on Okay.
						// InvokePress then runs this handler again, and now that Consul is above 0
						// the use dialog opens.
						SceneController.Instance.DialogsPool.ShowDialog(
							Dialogs.BuyConsul(delegate(DialogResult res)
							{
								if (res != DialogResult.Okay) return;

								Alpha.Player.RealPlayer.Consul += GameConst.CONSULS_IN_PACK;
                                InvokePress();
							})
						);
					}
					break;
			}
		};

		base.Load();

		// Both companions are created as siblings of this button at its current local position.
		// They start with zero x scale and inactive, so they stay invisible until SetType or Show
		// flips them in.
		CastleButton = new GameObject("CastleButton").AddComponent<KSpriteButton>();
		CastleButton.transform.parent = transform.parent;
		CastleButton.transform.localPosition = transform.localPosition;
		CastleButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		CastleButton.NormalSpritePath = "StatueButton";
		CastleButton.Load();
		// DisabledColor is set to white so that disabling a companion through the State setter
		// does not tint it.
		CastleButton.NormalColor = CastleButton.DisabledColor = Color.white;

		CastleButton.transform.localScale = new Vector3(0, 1, 1);
		CastleButton.gameObject.SetActive(false);
		CastleButton.OnPressed += delegate
		{
			// Disabling this button also disables both companions through the State setter, which
			// blocks a second press while the root control closes.
			State = States.Disabled;

            if (Gameplay.Instance.RootControl != null)
            {
                Gameplay.Instance.RootControl.Close(
                    () => Gameplay.Instance.ShowCastle(false));
            }
            else
            {
                Gameplay.Instance.ShowCastle(false);
            }
		};

		GalleryButton = new GameObject("GalleryButton").AddComponent<KSpriteButton>();
		GalleryButton.transform.parent = transform.parent;
		GalleryButton.transform.localPosition = transform.localPosition;
		GalleryButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		GalleryButton.NormalSpritePath = "GalleryButton";
		GalleryButton.Load();
		GalleryButton.NormalColor = GalleryButton.DisabledColor = Color.white;

		GalleryButton.transform.localScale = new Vector3(0, 1, 1);
		GalleryButton.gameObject.SetActive(false);
		GalleryButton.OnPressed += delegate
		{
			State = States.Disabled;

            if (Gameplay.Instance.RootControl != null)
            {
                Gameplay.Instance.RootControl.Close(
                    () => Gameplay.Instance.ShowGallery());
            }
            else
            {
                Gameplay.Instance.ShowGallery();
            }
		};
	}

    protected virtual void Update()
	{
		// Runs only in Stuff mode. It polls BrokersBoard.IsFull every frame, flips the badge in
		// when the board fills and hides it at once when the board empties.
		if (_type != Types.Stuff)
			return;

		bool full = BrokersBoard.IsFull;

        if (full && !_fullStorage.gameObject.activeInHierarchy)
		{
			_fullStorage.gameObject.SetActive(true);
			Animations.HorizontalFlipIn(_fullStorage);
		}
		else if (!full && _fullStorage.gameObject.activeInHierarchy)
		{
			_fullStorage.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only the path changes here. The caller has to reload _sprite for the new image to appear.
	/// </summary>
	private void SetSprite ()
	{
		switch (_type)
		{
			case Types.Audience:
				NormalSpritePath = "AudienceButton";
				break;
			case Types.Consul:
				NormalSpritePath = "ConsulButton";
				break;
			case Types.Stuff:
				NormalSpritePath = "BrokerButton";
				break;
		}
	}

	public void ShowNotification()
	{
		_icon.gameObject.SetActive(true);
		Animations.VerticalFlipIn(_icon);
	}

	public void HideNotification()
	{
		Animations.VerticalFlipOut(_icon, 0f, null, () =>
		{
			_icon.gameObject.SetActive(false);
		});
	}

	public void Show(bool force = false)
	{
		// Shows the button again in its current mode without changing it. Without force, this is
		// skipped if no mode has been set yet.
		if (_type < 0 && !force)
			return;

        _isHidden = false;
        _isFlipping = true;

		gameObject.SetActive(true);

		StopAllActions();
		
		State = States.Normal;
		
		// In Stuff mode any inactive companion is reactivated and flipped in.
		if (_type == Types.Stuff)
		{
			if (!CastleButton.gameObject.activeInHierarchy)
			{
				CastleButton.StopAllActions();
				CastleButton.gameObject.SetActive(true);
				Animations.VerticalFlipIn(CastleButton);
			}
			
			if (!GalleryButton.gameObject.activeInHierarchy)
			{
                GalleryButton.StopAllActions();
				GalleryButton.gameObject.SetActive(true);
				Animations.VerticalFlipIn(GalleryButton);
			}
		}
		
		Animations.VerticalFlipIn(this, 0f, delegate
            {
                _isFlipping = false;
            });
	}

	public void Show (Types value, Action action = null)
	{
        _isHidden = false;
		gameObject.SetActive(true);
		
		StopAllActions();

		// Resetting both the current and the pending mode to -1 makes sure SetType's early return
		// can't fire, so a full transition runs even for the mode already shown.
		_type = (Types)(-1);
		_newType = (Types)(-1);
		SetType(value, action);
	}

	public void Hide (Action callBack = null)
	{
        // Setting _isHidden makes any SetType callback still running skip its flip-in, so the
        // button stays hidden.
        _isHidden = true;
        _isFlipping = true;

        StopAllActions();

        State = States.Disabled;

		if (CastleButton.gameObject.activeInHierarchy)
		{
            CastleButton.StopAllActions();
			Animations.VerticalFlipOut(CastleButton, 0f, null, () => CastleButton.gameObject.SetActive(false));
		}

		if (GalleryButton.gameObject.activeInHierarchy)
        {
            GalleryButton.StopAllActions();
			Animations.VerticalFlipOut(GalleryButton, 0f, null, () => GalleryButton.gameObject.SetActive(false));
		}

		// The button is deactivated only after its flip-out ends, and the caller's callback runs
		// after that.
		Animations.VerticalFlipOut(this, 0f, null, delegate
		{
			gameObject.SetActive(false);
			if (callBack != null) callBack();
		});
	}

	public override Color Color
	{
		get
		{
			return base.Color;
		}

		set
		{
			base.Color = value;
			// Only the alpha is passed on, so fading this button fades the badge and counter while
			// their own RGB stays unchanged.
			_icon.Color = new Color(
					_icon.Color.r,
					_icon.Color.g,
					_icon.Color.b,
					value.a
			);
			_counter.Color = new Color(
					_counter.Color.r,
					_counter.Color.g,
					_counter.Color.b,
					value.a
			);
		}
	}
}
