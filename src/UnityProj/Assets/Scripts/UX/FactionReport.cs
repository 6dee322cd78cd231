/*
 * Draws a faction's reputation strip: the icon, one X mark per reputation point in a row of ten,
 * further points in a second gold-to-red row, a signed change counter, and jail, attempt or
 * passion decorations. Load draws the starting marks, then UpdateValue drops in or greys out marks
 * one at a time, each step moving the counter through IncreaseCounter or DecreaseCounter. Items
 * keeps marks in creation order, so Items[i] is the mark for point i, which the recolour and
 * removal loops rely on. Press flips the panel to the faction name, release flips it back.
 */
using System;
using System.Collections.Generic;
using Alpha;
using TouchScript.Gestures;
using UnityEngine;
using Object = UnityEngine.Object;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Action = System.Action;

/// <summary>
/// Panel with information about faction 
/// </summary>
public class FactionReport : KSprite {
	#region FIELDS
	//CONSTS
	private const int MARGIN = 80;

	//PUBLIC
	public KSprite              Icon;
	public int                  Changes;
	public Faction              Faction;
	/// <summary>
	/// Shared panel height; Load scales vertically by Height/118.
	/// </summary>
	public static int           Height;
	public List<KGUI>           Items = new List<KGUI>();
		
	//PROTECTED
	protected int               offset = 6;
	/// <summary>
	/// Size of one mark; zero until the first plain mark is created or Load sets it for an empty
	/// row, and every position depends on it.
	/// </summary>
	protected Vector2           xSize = Vector2.zero;

	/// <summary>
	/// Cross changes number
	/// </summary>
	protected KCounterText		changes;
	/// <summary>
	/// x's holder
	/// </summary>
	protected KGUI				xPanel;

	//PRIVATE
	private KText 				_name;
	private BoxCollider2D 		_collider;
	private int 				_oldRep;
	#endregion

	public FactionReport() {}

	/// <summary>
	/// Colour hooks subclasses override for the flipped background, a rising counter and plain
	/// marks.
	/// </summary>
	protected virtual Color flipColor { get { return Palette.Darkness; } }
	protected virtual Color positiveColor { get { return Palette.MoneyGreen; } }
	protected virtual Color normalColor { get { return Palette.Darkness; } }

	#region LOAD
	/// <summary>
	/// Load panel without arguments
	/// </summary>
	public override void Load()
	{
		throw new NotSupportedException("Faction Report: Loading without parameters not supported!");
	}

	/// <summary>
	/// Load panel with arguments
	/// </summary>
	/// <param name="faction">Faction to show reputation.</param>
	/// <param name="color">Background color.</param>
	/// <param name="changes">Change value.</param>
	/// <param name="live">If <c>true</c> faction and change will live (in new turn they'll increase). Default <c>false</c>.</param>
	public virtual void Load(Faction faction, Color color, int changes = 0, bool live = true, bool isPassion = false)
	{
		Faction     = faction;
		Changes     = changes;
		_oldRep     = faction.Reputation;

		// Live mode draws the whole current reputation now, and UpdateValue later animates from
		// the reputation saved in _oldRep. Otherwise only Reputation - changes marks are drawn and
		// UpdateValue drops in the rest: reputation 7 with changes 3 draws four, then three fall
		// in 0.2 apart as the counter climbs to +3.
		if (live) changes = 0;
		
		Icon = new GameObject("Icon").AddComponent<KSprite>();
		Icon.transform.parent = this.transform;
		Icon.Load("Atlases/Gameplay/Gameplay", faction.KeyName);
		Icon.SetInnerScale(0.5f, 0.5f);

		//Crosses
		xPanel = new GameObject("XPanel").AddComponent<KGUI>();
		xPanel.transform.parent = this.transform;

		// Ten plain marks form the first row and the extras a second row: orange at
		// OVERFLOW_WARNING_ZONE, soft red beyond it, gold before it. Raising the panel half a mark
		// centres both rows; -4.5 slots centres ten slots on x 0.
		if (faction.Reputation - changes > 10)
		{
			for (int i = 0; i < 10; i++)
			{
				CreateCross(i, this.normalColor);
			}
			
			for (int i = 10; i < faction.Reputation - changes; i++)
			{
				CreateCross(i - 10, (i == GameConst.OVERFLOW_WARNING_ZONE ? Palette.Orange :
				                                                      (i > GameConst.OVERFLOW_WARNING_ZONE ? Palette.SoftRed :
				                                                       Palette.Gold)), true);
			}
			//Offset
			xPanel.transform.localPosition = new Vector3(-4.5f * (xSize.x + offset), xSize.y * 0.5f, -0.1f);
		}
		else 
		{
			// At or below REPUTATION_WARNING_LEVEL every mark is soft red; for a jailed faction
			// light neutral; else normal.
			for (int i = 0; i < faction.Reputation - changes; i++)
			{
				CreateCross(i, faction.Reputation - changes <= GameConst.REPUTATION_WARNING_LEVEL ? Palette.SoftRed : 
				            faction.Jailed > 0 ? Palette.NeutralRepLight : this.normalColor);
			}

            // No mark was created, so xSize is set here to give the positions below the real mark
            // size.
            if (faction.Reputation - changes <= 0)
            {
                xSize = Help.ReportCrossSize;
            }
			
			xPanel.transform.localPosition = new Vector3(-4.5f * (xSize.x + offset), 0.0f, -0.1f);
		}

		// The icon sits MARGIN left of the first mark.
		Icon.transform.localPosition = new Vector3(xPanel.transform.localPosition.x - MARGIN, 0.0f, -0.1f);

		//Disorder
		if (faction.ActiveDisorder != null && faction.ActiveDisorder.Type == Disorder.Types.Attempt)
			CreateStatusIcon("AttemptIcon", faction.Jailed == 0);

		//Jail
		if (Faction.Jailed > 0) 
		{
			// Jailed factions get a badge over the icon, dropped in with a sound only when Jailed
			// is 4.
			KSprite jail = new GameObject("Icon").AddComponent<KSprite>();
			jail.transform.parent = Icon.transform;
			jail.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
			jail.Load("Atlases/Gameplay/Gameplay", "ReportJail");
			if (Faction.Jailed == 4) 
			{
				Animations.DropDown(jail, 1.0f, delegate { SoundManager.Instance.PlaySfx("Audio/SFX/ui_faction_in_jail", false); });
			}
		}

		if (isPassion) {
			var particle = Instantiate (Resources.Load<GameObject> ("Particles/ReportHeart"));
			particle.transform.parent = Icon.transform;
			particle.transform.localPosition = new Vector3 (0f, 0f, -0.1f);
		}
		//Changes
		this.changes = new GameObject("Changes").AddComponent<KCounterText>();
		this.changes.transform.parent = transform;
		// The counter sits past the tenth slot: five slots right of centre plus MARGIN and 20.
		this.changes.transform.localPosition = new Vector3(5f * (xSize.x + offset) + MARGIN + 20f, 0.0f, -4.0f);
		this.changes.FontPath = "Fonts/RALXB";
		this.changes.FontSize = 40;
		this.changes.Color = normalColor;
		this.changes.Value = 0;
		this.changes.Formatter = RepFormatter;
		
		base.Load("Atlases/Gameplay/Gameplay", "FactionReport");
		Color = color;
		// Width follows the ratio of target to actual screen width.
		SetInnerScale(Help.TargetScreenSize.x/Help.ScreenSize.x, Height/118.0f);

        // Shared by both gestures: press saves the counter colour only while marks are visible, so
        // pressing an already flipped panel doesn't save the neutral flip colour; release restores
        // it.
        Color changesColor = normalColor;

		//UI
		_collider = this.gameObject.AddComponent<BoxCollider2D>();
		
		//Animations on user input
		this.gameObject.AddComponent<PressGesture>().StateChanged += (sender, e) =>
		{
			if (e.State != Gesture.GestureState.Ended) return;
			
			StopAllActions();
			
			// The name label is made on first press and stays hidden until the flip swaps it in
			// for the marks.
			if (_name == null) 
			{
				_name = new GameObject("Name").AddComponent<KText>();
				_name.transform.parent = transform;
				_name.transform.localPosition = new Vector3(xPanel.transform.localPosition.x - xSize.x * 0.5f, 0.0f, -0.1f);
				_name.transform.localScale = new Vector3(1f, 1f, 1f);
				_name.FontPath = "Fonts/OfficinaSerifC-Bold";
				_name.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
				_name.VerticalAlignment = TextLabel.VerticalAlignment.Center;
				_name.FontSize = 40;
				_name.Color = Palette.NeutralRepLight;
				_name.Text = Faction.Name;
				_name.Load();	
				_name.gameObject.SetActive(false);
			}
            if (xPanel.gameObject.activeSelf)
            {
                changesColor = this.changes.Color;
            }

			Animations.HorizontalFlip(this, delegate 
			{
				_name.gameObject.SetActive(true); 
				this.changes.Color = Palette.NeutralRepLight;
				base.Color = flipColor; 
				xPanel.gameObject.SetActive(false);		
			});
		};
		
		this.gameObject.AddComponent<ReleaseGesture>().StateChanged += (sender, e) =>
		{
			if (e.State != Gesture.GestureState.Ended) return;
			
			StopAllActions();
			
			Animations.HorizontalFlip(this, delegate 
			{
                this.changes.Color = changesColor; 
				base.Color = color; 
				xPanel.gameObject.SetActive(true);
				_name.gameObject.SetActive(false);
			});
		};

		UpdateValue(Changes, live);
	}
	#endregion

	#region ANIMATION
	/// <summary>
	/// Add crosses to reputation and animate it
	/// </summary>
	/// <param name="changes">Cross number.</param>
	/// <param name="live">If set to <c>true</c> changes and reputation will unite and count with proper animations.</param>
	public virtual int UpdateValue(int changes = 0, bool live = true) 
	{
		// Jailed factions skip animation and just report their reputation.
		if (Faction.Jailed > 0) return Faction.Reputation;

		// start is the reputation at Load in live mode, or reputation minus changes otherwise; end
		// is the current reputation held within 0..REPUTATION_MAX_TWICE. vis becomes the net
		// change, and its sign picks growing or shrinking.
		int vis = Faction.Reputation - _oldRep;
		int start = Faction.Reputation;
        int end = Faction.Reputation;

		if (live) 
		{
			start -= vis;
		} 
		else 
		{
			start -= changes;
		}

        if (end < 0) end = 0;
        if (end > GameConst.REPUTATION_MAX_TWICE) end = GameConst.REPUTATION_MAX_TWICE;

		vis += changes;
		
		//If growing
		if (vis > 0) 
		{
			//From red zone
			if (start <= GameConst.REPUTATION_WARNING_LEVEL && end > GameConst.REPUTATION_WARNING_LEVEL) 
			{
				// Leaving the red zone repaints the existing red marks normal.
				for (int i = 0; i < start; i++)
				{
					Animations.ApplyColor(Items[i], this.normalColor, 0.0f);
				}
                SoundManager.Instance.PlaySfx("Audio/SFX/reputation_grow"); 
			}

			//From up to gold zone
			if (end > 10 && start <= 10) 
			{
				// Passing ten starts the second row, so the panel rises half a mark to match
				// Load's layout above ten.
				xPanel.ActionsLocalMode = true;
				xPanel.RunAction(new ActionEaseExponentialIn(new ActionPositionBy(0.0f, xSize.y * 0.5f, 0.0f, 0.2f)));
                SoundManager.Instance.PlaySfx("Audio/SFX/reputation_grow_gold"); 
			}
			
			//Add new x's
			float maxWidth = (xSize.x + offset) * 9f;
			float diffWidthStart = end < 10 ? offset : maxWidth/(start - 10 - 1) - xSize.x;
			float diffWidthEnd   = end < 10 ? offset : maxWidth/(end   - 10 - 1) - xSize.x;

			// Each new mark drops in 0.2 after the previous and its callback bumps the counter;
			// marks from index ten use Load's second-row colours.
			for (int i = start; i < end; i++) 
			{
				if (i >= 10) 
				{  
					Color crossColor;
					if (i == GameConst.OVERFLOW_WARNING_ZONE) crossColor = Palette.Orange; 
					else if (i > GameConst.OVERFLOW_WARNING_ZONE) crossColor = Palette.SoftRed; 
					else crossColor = Palette.Gold;

					KGUI cross = CreateCross(i - 10, crossColor, true, true);

					if (cross == null) continue;

					Animations.DropDown(cross, 0.20f * (i - start), IncreaseCounter);

					//Show friendly animation for overflow
					if (end > GameConst.REPUTATION_MAX_TWICE && i < end - 1)
						cross.RunAction(new ActionPositionBy(new Vector3(-(xSize.x + diffWidthEnd) * (end - i - 1), 0f, 0f), 0.3f));
					
				} 
				else 
				{
					Animations.DropDown(CreateCross(i, positiveColor), 0.20f * (i - start), IncreaseCounter);
				}
			}
			
			if (end > GameConst.REPUTATION_MAX_TWICE) 
			{
				for (int i = 10; i < start; i++)
				{
					Items[i].RunAction(new ActionEaseExponentialOut(new ActionPositionBy(-((diffWidthStart + xSize.x) * (end - (start < GameConst.REPUTATION_MAX_TWICE ? GameConst.REPUTATION_MAX_TWICE : start)) - diffWidthEnd + (start >= GameConst.REPUTATION_MAX_TWICE ? diffWidthStart : 0)) / (end - 10) * (i - 10), 0f, 0f, 0.3f)));
				}
			}
		}
		else if (vis < 0) 
		{	
			// Marks are greyed from the top down, 0.05 apart, each lowering the counter; entering
			// the red zone repaints the rest red, bubbles the icon and plays the fall sound.
			for (int i = start - 1; i >= end; i--)  
			{
				Animations.ShadeVoid(Items[i], 0.05f * (start - i), DecreaseCounter);
			}
			
			if (start > GameConst.REPUTATION_WARNING_LEVEL && end <= GameConst.REPUTATION_WARNING_LEVEL)
			{
				for (int i = end - 1; i >= 0; i--)
				{
					Animations.ApplyColor(Items[i], Palette.SoftRed, 0.05f * (end - i));
				}
				//Red animation
				Animations.Bubble(Icon); 
				SoundManager.Instance.PlaySfx("Audio/SFX/reputation_fall"); 
			}
		}

		// Checked on every call, so each update ending at 19 counts again.
		if (end == 19)
			AchievementProgress.IncreaseBy(Achievements.Adored, 1);

		return end;
	}

	/// <summary>
	/// Colour is picked before the increment: from -1 the counter reaches 0 and turns normal, from
	/// 0 or more it turns positive, below -1 it keeps its colour.
	/// </summary>
	protected void IncreaseCounter() 
	{
		if (this.changes.Value == -1) this.changes.Color = normalColor;
		else if (this.changes.Value > -1) this.changes.Color = positiveColor;

		this.changes.Value++;
		Changes = this.changes.Value;

		SoundManager.Instance.PlaySfx("Audio/SFX/ui_x_appear");
	}

	/// <summary>
	/// From 1 it reaches 0 and turns normal; from 0 or below it goes negative and turns soft red;
	/// above 1 the colour stays.
	/// </summary>
	protected void DecreaseCounter() 
	{
		if (this.changes.Value <= 1) 
		{
			this.changes.Color = this.changes.Value == 1 ? normalColor : Palette.SoftRed;
		}
		this.changes.Value--;
		Changes = this.changes.Value;
		SoundManager.Instance.PlaySfx("Audio/SFX/ui_gray_x");
	}

	/// <summary>
	/// Positive values get a plus sign: 3 shows +3, 0 shows 0, -2 shows -2.
	/// </summary>
	private string RepFormatter(int value) { return value > 0 ? value.ToString("+0") : value.ToString(); }
	
	protected void CreateStatusIcon(string name, bool animate = false)
	{
		KSprite attempt = new GameObject("Status").AddComponent<KSprite>();
		attempt.transform.parent = transform;
		// Placed in world space 80 left of the icon, so Icon must already be positioned; the
		// threat sound plays only for the attempt icon.
		attempt.transform.position = Icon.transform.position + new Vector3(-80.0f, 0.0f, -0.1f);
		attempt.Load("Atlases/Gameplay/Gameplay", name);

		if (animate) 
		{
			if (name == "AttemptIcon") SoundManager.Instance.PlaySfx("Audio/SFX/ui_faction_threat", true);
			Animations.DropDown(attempt, 1.0f);
		}
	}
	#endregion

	#region PUBLIC
	/// <summary>
	/// Add new X to reputation holder
	/// </summary>
	protected virtual KGUI CreateCross(int num, Color color, bool isGold = false, bool live = false)
	{
		KSprite xCross = new GameObject("X").AddComponent<KSprite>();
		xCross.transform.parent = xPanel.transform;
		xCross.Color = color;
		xCross.Load("Atlases/Gameplay/Gameplay", "X");		
		Items.Add(xCross);

		// The first plain mark fixes xSize, so plain marks must come before the gold ones that
		// read it.
		if (num == 0 && !isGold) xSize = Help.ReportCrossSize;

		if (isGold) 
		{
			// Past REPUTATION_MAX_TWICE the second row is squeezed into the width of nine slots;
			// e.g. 13 extra marks sit maxWidth/12 apart, the last exactly on the ninth slot.
			if (Faction.Reputation > GameConst.REPUTATION_MAX_TWICE)
			{
				if (!live)
				{
					float maxWidth = (xSize.x + offset) * 9f;
					float diffWidth = maxWidth/(Faction.Reputation - 10 - 1) - xSize.x;
					xCross.transform.localPosition = new Vector3(num * (xSize.x + diffWidth), -xSize.y - offset, 0.0f);
				}
				else
				{
					xCross.transform.localPosition = new Vector3(9f * (xSize.x + offset), -xSize.y - offset, 0.0f);
				}
			}
			else 
			{
				// The second row sits one mark height plus offset below the first.
				xCross.transform.localPosition = new Vector3(num * (xSize.x + offset), -xSize.y - offset, 0.0f);
			}
		} 
		else 
		{
			xCross.transform.localPosition = new Vector3(num * (xSize.x + offset), 0.0f, 0.0f);
		}

		return xCross;
	}

	/// <summary>
	/// Enable or disable touch input for block prompts
	/// </summary>
	public void SetInput(bool value) 
	{
		// _collider exists only after Load, so earlier calls do nothing.
		if (_collider != null) 
			_collider.enabled = value;
	}

	/// <summary>
	/// Used in budget report to blow panel to the world
	/// </summary>
	/// <param name="callBack">Call back.</param>
	public void BlowItUp(Action callBack) 
	{
		// Scatters every mark, the icon and the counter from the panel's position, then after a
		// 2-second delay plays the explosion, eases a random tilt between -10 and 10 degrees and
		// calls callBack if given.
		transform.Translate(0, 0, -1f);
		foreach (KGUI item in Items) 
		{
			Animations.MagneticBlowUp(item, transform.position);
		}
		
		Animations.MagneticBlowUp(Icon, transform.position);
		Animations.MagneticBlowUp(changes, transform.position);
		
		RunAction(
			new ActionSequence(new ActionDelay(2f),
			                   new ActionCallFunc( (arg) => SoundManager.Instance.PlaySfx("Audio/SFX/ui_faction_explode")),
				               new ActionEaseExponentialOut(new ActionRotateBy(new Vector3(0,0,Help.Random.Next(-10, 10)), 1.0f)),
			                   new ActionCallFunc(delegate(IActionTarget arg) 
			                                      {
				               						if (callBack != null) callBack();
			                                      })));
		
		SoundManager.Instance.PlaySfx("Audio/SFX/ui_faction_pre_explode", true);
	}
	#endregion
}
