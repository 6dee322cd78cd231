/*
 * Builds a faction tile through Load(faction, inactive): an icon, a background picked from war and
 * reputation, a title plaque carrying the label, and optional jail, disorder and status
 * decorations. Tutorials are queued at most once each, because each player flag is cleared as its
 * step is added. A faction with Jailed of 1 or more stops after the jail overlay, so its disorder
 * is not drawn. ShowReputation and HideReputation flip the plaque between the name and a row of
 * reputation marks, saving State and Color on the way in and restoring them on the way out.
 */
using Alpha;
using UnityEngine;
using TouchScript.Gestures;

/// <summary>
/// Button with faction background
/// </summary>
public class FactionButton : KSpriteButton
{
	//CONSTS
	private const float ICON_SCALE = 0.65f;
	private const float REP_ICON_OFFSET = 15f;

	//PRIVATE
	private KSprite _titleBack;
	private KText _disorder;
	private KSprite _overlayIcon;
	/// <summary>
	/// Gates the shake in OnInactivePress; it is cleared while the Jailed-3 drop-down runs and set
	/// again by that animation's last callback.
	/// </summary>
	private bool _overlayReady; //Кнопка считается уже подготовленной
	//PUBLIC
	public KSprite  Icon;
	public KSprite  Status;
	public Faction  Faction;

	/// <summary>
	/// Built on the first ShowReputation, then only toggled active.
	/// </summary>
	private GameObject _repRoot;
	private bool _repMode;
	/// <summary>
	/// State and Color from before ShowReputation disabled the button; HideReputation puts them
	/// back.
	/// </summary>
	private States _oldState; 
	private Color  _oldColor;

	public FactionButton()
	{
	}

	#region LOADING
	/// <summary>
	/// Loading the button without arguments is not supported
	/// </summary>
	public override void Load()
	{
		throw new System.NotSupportedException("Loading FractionButton without parameters doesn't supported!");
	}

	/// <summary>
	/// Load buttons with arguments
	/// </summary>
	/// <param name="faction">Faction.</param>
	/// <param name="inactive">Inactive.</param>
	public void Load(Faction faction, bool inactive = false) 
	{
		Faction = faction;

		CollectionPath = "Atlases/Gameplay/Gameplay";
		FontPath = "Fonts/OfficinaSerifC-Bold";
		TextColor = Palette.AlmostBlack;
		FontSize = 21;
		Text = Faction.Name;

		//Avatar
		Icon = new GameObject("Icon").AddComponent<KSprite>();
		Icon.transform.parent = this.transform;
		Icon.transform.localPosition = new Vector3(0.0f, 10.0f, -0.02f);
		Icon.Load("Atlases/Gameplay/Gameplay", Faction.KeyName);

		// The army during an active war ignores reputation: normal background plus a war icon,
		// dropped in only on the war's first turn. Otherwise reputation above 10 gives gold, at or
		// below REPUTATION_WARNING_LEVEL red, and anything between normal.
		if (GameSession.Current.Disasters.War.IsActive && Faction == GameSession.Current.Factions.Army) 
		{
			NormalSpritePath = "FactionBackNormal";
			CreateStatusIcon("WarIcon");
			if (GameSession.Current.Disasters.War.FirstTurn == GameSession.Current.Turns) 
			{
				Animations.DropDown(Status, 1.0f);
			}
		} 
		else if (Faction.Reputation > 10) 
			NormalSpritePath = "FactionBackGold";
		else if (Faction.Reputation <= GameConst.REPUTATION_WARNING_LEVEL) 
			NormalSpritePath = "FactionBackRed";
		else 
			NormalSpritePath = "FactionBackNormal";
		
		base.Load();
		
		// An inactive tile is disabled and shows the Timer sprite instead of the faction.
		if (inactive)
		{
			State = States.Disabled;
			Icon.SpriteName = "Timer";
			//Tutorial
			if (Player.RealPlayer.IsSecondAudienceTutorial) 
			{
				Player.RealPlayer.IsSecondAudienceTutorial = false;
				TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.SecondAudience"), 
				                                 LangLibrary.GetTutorial("mm_tutorial_09"));
			}
		}
		
		_titleBack = new GameObject("TitleBack").AddComponent<KSprite>();
		_titleBack.transform.parent = this.transform;
		// Sits the plaque below centre; e.g. Size.y 200 gives y = -89.
		_titleBack.transform.localPosition = new Vector3(0f, Size.y*-0.4f - 9f, -0.2f);
		_titleBack.Load("Atlases/Gameplay/Gameplay", "FactionTitle");
		
		// Parented to the plaque, the label moves and flips with it in ShowReputation and
		// HideReputation.
		Label.transform.parent = _titleBack.transform;
		Label.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
		
		// Jailed of -1 means no overlay. At 0 the overlay fades out and is destroyed; at 1 or more
		// the tile is disabled, plays a jail sound on inactive clicks and shows Jailed as a
		// counter, and a value of 3 also drops the overlay in.
		if (Faction.Jailed > -1) 
		{
			_overlayReady = true;
			_overlayIcon = new GameObject("Jail").AddComponent<KSprite>();
			_overlayIcon.transform.parent = this.transform;
			_overlayIcon.transform.localPosition = new Vector3(0.0f, 0.0f, -2.5f);
			_overlayIcon.Load("Atlases/Gameplay/Gameplay", "Jail");
			//Tutorial
			if (Player.RealPlayer.IsJailTutorial) 
			{
				Player.RealPlayer.IsJailTutorial = false;
				TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Jail"), 
				                                 LangLibrary.GetTutorial("mm_tutorial_16"));
			}
			
			if (Faction.Jailed == 0) 
			{
				Animations.FadeOut(_overlayIcon, 1.0f, 2.0f, delegate() { Destroy(_overlayIcon.gameObject); }, 0.0f);
			} 
			else 
			{
				State = States.Disabled;
				InactiveClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_faction_jail_click");
				if (Faction.Jailed == 3) 
				{
					_overlayReady = false;
					// The first callback plays the jail sound and adds the counter; the second
					// makes the overlay shakeable again.
					Animations.DropDown(_overlayIcon, 1.0f, delegate() { SoundManager.Instance.PlaySfx("Audio/SFX/ui_faction_in_jail", false); LoadCounter(faction.Jailed); }, delegate() { _overlayReady = true; });
				} 
				else 
					LoadCounter(faction.Jailed);
				// Skips the disorder section for factions still in jail.
				return;
			}
		} 
		
		if (Faction.ActiveDisorder != null) 
		{
			// Plot shows the turns left; Revolution shows them plus a pulsing red copy of the
			// background; Attempt shows a status icon, animated with a threat sound and tutorials
			// only when Jailed is exactly 0.
			switch (Faction.ActiveDisorder.Type) 
			{
				case Disorder.Types.Plot:
					LoadCounter(Faction.ActiveDisorder.TurnsLeft);
					break;
				case Disorder.Types.Revolution:
					LoadCounter(Faction.ActiveDisorder.TurnsLeft);
					//Pulse
					KSprite eff = new GameObject("Pulse").AddComponent<KSprite>();
					eff.transform.parent = this.transform;
					eff.transform.localPosition = new Vector3(0.0f, 0.0f, 0.01f);
					// Each loop resets the copy to scale 1 and full alpha, then grows it to 1.1
					// while fading it to 0, giving a repeating outward pulse.
					eff.Load("Atlases/Gameplay/Gameplay", "FactionBackRed");
					
					//Animation
					eff.RunAction(
						new ActionRepeatForever(
							new ActionSequence(
								new ActionCallFunc( (IActionTarget obj) => { eff.Scale = new Vector3(1f, 1f, 1f); eff.Color = new Color(eff.Color.r, eff.Color.g, eff.Color.b, 1f); } ),
								new ActionUnion(new ActionScaleTo(1.1f, 0.8f), new ActionOpacityTo(0.0f, 0.8f)))	
						)
					);
					break;
				case Disorder.Types.Attempt:
					CreateStatusIcon("AttemptIcon");
					if (Faction.Jailed == 0) {
						Animations.DropDown(Status, 1.0f);
						SoundManager.Instance.PlaySfx("Audio/SFX/ui_faction_threat", true);
	                    //Tutorial
	                    if (Player.RealPlayer.AttemptTutorial) 
	                    {
	                        Player.RealPlayer.AttemptTutorial = false;
	                        TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Attempt"),
	                            LangLibrary.GetTutorial("mm_tutorial_19"));
	                        if (Player.RealPlayer.BuySecurityTutorial) 
	                        {
	                            Player.RealPlayer.BuySecurityTutorial = false;
	                            TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.BuySecurity"), 
	                                                             LangLibrary.GetTutorial("mm_tutorial_21"));
	                        }
	                    }
					}
					break;
				default:
					break;
			}
		}
	}

	private void CreateStatusIcon(string name)
	{
		Status = new GameObject("Status").AddComponent<KSprite>();
		Status.transform.parent = transform;
		// Top-left offset (-80, 80); Status holds the last icon created.
		Status.transform.localPosition = new Vector3(-80, 80, -3.5f);
		Status.Load("Atlases/Gameplay/Gameplay", name);
	}
	#endregion

	/// <summary>
	/// Shakes the jail overlay when a disabled tile is pressed. Stopping actions and zeroing
	/// rotation first keeps a new shake from starting at an angle left by an earlier one.
	/// </summary>
	protected override void OnInactivePress()
	{
		if (_overlayIcon == null || !_overlayReady) return;

		_overlayIcon.StopAllActions();
		_overlayIcon.transform.rotation = Quaternion.identity;
		Animations.Shake(_overlayIcon);
	}

	#region COUNTERS
	/// <summary>
	/// Load turns label and show it
	/// </summary>
	/// <param name="count">Count.</param>
	public void LoadCounter(int count) 
	{
		_disorder = new GameObject("Disorder").AddComponent<KText>();
		_disorder.transform.parent = this.transform;
		// Top-right corner, right and bottom aligned; e.g. Size (200, 200) gives (92, 93). Each
		// call adds a new label and _disorder keeps only the last.
		_disorder.transform.localPosition = new Vector3(Size.x*0.5f - 8f, Size.y*0.5f - 7f, -2.2f);
		_disorder.FontPath = "Fonts/RALXB";
		_disorder.HorizontalAlignment = TextLabel.HorizontalAlignment.Right;
		_disorder.VerticalAlignment = TextLabel.VerticalAlignment.Bottom;
		_disorder.FontSize = 40;
		_disorder.Text = count.ToString();
		_disorder.Color = Palette.WhiteTransparent;
		_disorder.Load();
		Animations.ApplyColor(_disorder, Color.white, 0.0f);
	}
	#endregion
	#region PUBLIC
	public void ShowReputation()
	{
		if (_repMode) return;

		_repMode = true;
		
		_titleBack.StopAllActions();
		// A hidden label means the flip already ran, e.g. an earlier Hide was cut short by
		// StopAllActions, so the plaque scale is only eased back to 1.
		if (!Label.gameObject.activeSelf) 
		{
			_titleBack.RunAction(new ActionEaseExponentialOut(new ActionScaleTo(1f, 0.4f)));
			return;
		}

		// The random 0 to 0.3 delay staggers buttons so they don't turn in unison; the swap to
		// marks happens in the callback.
		Animations.HorizontalFlip(
			_titleBack, UnityEngine.Random.Range(0f, 0.3f), 
			delegate 
			{	
				Label.gameObject.SetActive(false);
				
				//Save old values
				_oldState = State;
				_oldColor = Color;
				
				State = States.Disabled;

				//RepRoot
				if (_repRoot == null) 
				{
					_repRoot = new GameObject("RepRoot");
					_repRoot.transform.parent = _titleBack.transform;
					_repRoot.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);

					// War mode shows ten weapon marks, the first Reputation of them dark and the
					// rest white. Otherwise up to ten X marks are drawn, and from reputation 10
					// the first Reputation - 10 turn dark gold; e.g. reputation 13 gives ten
					// marks, three gold.
					bool warMode = Faction.Id == GameSession.Current.Factions.Army.Id && GameSession.Current.Disasters.War.IsActive;

					int   repNum = warMode ? 10 : Faction.Reputation;
					int   offset = 3;
					KSprite last = null;
					
					for (int i = 0; i < repNum && i < 10; i++)
					{
						last = new GameObject("x").AddComponent<KSprite>();
						last.transform.parent = _repRoot.transform;
						last.transform.localScale = new Vector3(1f, 1f, 1f);

						if (warMode)
						{
							last.Load("Atlases/Gameplay/Gameplay", "WarWeapon");
							last.Color = i >= Faction.Reputation ? Color.white : Palette.AlmostBlack;
							last.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
							offset = 5;
						} 
						else 
						{
							last.Load("Atlases/Gameplay/Gameplay", "X");
							last.Color = Palette.AlmostBlack;
							//Gold Animation
							if (Faction.Reputation >= 10 && i < Faction.Reputation - 10)
								last.Color = Palette.DarkGold;
						}
						
						int index = i >= 10 ? i - 10 : i;
						last.transform.localPosition = new Vector3(index*(last.Size.x*last.transform.localScale.x + offset), 0.0f, 0.0f);
					}
					
					// Centres ten slots; the 0.6 converts slot width into the plaque's space
					// because the root is scaled by 0.6. E.g. width 20, scale 1, offset 3 gives x
					// = -62.1.
					if (last != null)
						_repRoot.transform.localPosition = new Vector3((last.Size.x*last.transform.localScale.x + offset) * -4.5f * 0.6f, 0.0f, -0.1f);
				}
				else
					_repRoot.gameObject.SetActive(true); 
			}
		);
	}

	public void HideReputation()
	{
		// If the label is already visible only the plaque scale is eased back; otherwise the flip
		// restores the label, State and Color and hides the marks.
		if (!_repMode) return;

		_repMode = false;
		
		_titleBack.StopAllActions();
		if (Label.gameObject.activeSelf) 
		{
			_titleBack.RunAction(new ActionEaseExponentialOut(new ActionScaleTo(1f, 0.4f)));
			return;
		}

		Animations.HorizontalFlip(
			_titleBack, UnityEngine.Random.Range(0f, 0.3f), 
			delegate {
				Label.gameObject.SetActive(true);
				State = _oldState;
				// Goes through the Color override, so the plaque, label and counter get the
				// restored alpha too.
				Color = _oldColor;
				_repRoot.gameObject.SetActive(false); 
			}	
		);
	}
	#endregion

	#region PROPERTIES
	public override Color Color
	{
		get
		{
			return base.Color;
		}
		set
		{
			// Only alpha is passed down, so children keep their own tint; _titleBack and _disorder
			// are null-checked because they may not exist yet.
			base.Color = value;
			Label.Color = Help.SetOpacity(Label.Color, value.a);
			if (_titleBack != null) _titleBack.Color = Help.SetOpacity(_titleBack.Color, value.a);
			if (_disorder != null) _disorder.Color = Help.SetOpacity(_disorder.Color, value.a);
		}
	}
	#endregion
}
