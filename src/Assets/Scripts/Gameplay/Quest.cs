/*
 * Runs a quest panel that slides in from the right screen edge, plus a round button that opens and
 * closes it. The single instance is built on first access, and it lays out either a waiting view
 * or an active-quest view inside a stack panel. Each frame, Update polls QuestManager for the time
 * left, whether a quest exists, progress, completion and new-quest flags, and switches views to
 * match. All showing and hiding goes through SetVisible: it moves the whole object between _max_x
 * (hidden) and _min_x (shown) and calls OnShow/OnHide before and after the move. _inProgress and
 * _interactable block taps, pans, the button and the back key while a slide or the completion
 * sequence is running.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;

public class QuestControl : KGUI, IBackCatcher
{
	/// <summary>
	/// Sorting order given to the background, panel, button, star and stamp.
	/// </summary>
	public const int ORDER = 2;
	/// <summary>
	/// Serves as the screen-edge margin, the default stack-panel spacing and the font size of the
	/// timer and reward texts.
	/// </summary>
	public const int OFFSET = 40;
	
	public enum Status
	{
		ActiveQuest,
		Waiting
	}
	
	/// <summary>
	/// Horizontal offset between this object and the finger, taken when a pan begins so dragging
	/// does not make the panel jump; it is -1 when no pan is active.
	/// </summary>
	private float _pan_dx = -1;
	public Status CurrentStatus;

	private static QuestControl _instance;
	/// <summary>
	/// Calls Load when the instance is still null, so the first read builds the whole control.
	/// </summary>
	public static QuestControl Instance
	{
		get
		{
			if (_instance == null)
				Load();
			
			return _instance;
		}
	}

	#region Visual
	private KSprite _back;
	private StackPanel _panel;
	
	private KSprite _icon;
	private KText _timer;
	
	private KText _text, _progress;
	
	private PanelOffset _offset;
	private KText _rewardTitle;
	private KSprite _rewardIcon;
	private KText _rewardText;
	
	private KSpriteButton _button;
	private KSprite _star;
	#endregion
	
	/// <summary>
	/// X position of the root when the panel is fully shown (_min_x) and when it is hidden
	/// (_max_x).
	/// </summary>
	private float _min_x, _max_x;
	private bool _visible = false;
	private bool _buttonVisible = false;
	
	/// <summary>
	/// Cleared during the completion sequence so no input can interrupt it.
	/// </summary>
	private bool _interactable = true;
	
	/// <summary>
	/// True between the start and end of a show or hide transition.
	/// </summary>
	private bool _inProgress = false;
	
	public static void Load()
	{
		if (_instance != null)
			return;
			
		_instance = new GameObject("QuestControl").AddComponent<QuestControl>();
		_instance.InnerLoad();
	}
	
	private void InnerLoad()
	{
		base.Load();
		
		// The starting view depends only on whether a quest currently exists.
		CurrentStatus = QuestManager.Instance.CurrentQuest == null ? Status.Waiting : Status.ActiveQuest;
		
		_back = new GameObject("Back").AddComponent<KSprite>();
		_back.transform.parent = transform;
        _back.SortingOrder = ORDER;
		_back.Load("Atlases/Quest/Quest", "QCBack");
		
		// The 4096 by 4096 collider makes the background hit-testable far beyond the area of its
		// sprite.
		_back.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4096, 4096);
		
		// Places the background's left edge OFFSET to the right of the root.
		_back.transform.localPosition = new Vector3(_back.Size.x * 0.5f + OFFSET, 0, 0);
		
		Vector3 pos = new Vector3(Help.TargetScreenMax.x - OFFSET, Help.ScreenCenter.y);
		transform.position = pos;
		
		_size = new Vector2(_back.Size.x, Help.TargetScreenSize.y);
		// With a background 600 wide, a screen max x of 1024 and OFFSET 40, pos.x is 984, so
		// _max_x is 984 and _min_x is 984 - 600 + 40 = 424.
		_min_x = pos.x - _size.x + OFFSET;
		_max_x = pos.x;
		
		gameObject.AddComponent<MeshRenderer>().sortingOrder = 12;
        gameObject.AddComponent<PanGesture>().StateChanged += OnPanStateChanged;
        gameObject.AddComponent<TapGesture>().StateChanged += (gesture, args) => {
			// A tap closes the panel only when it is shown, interactive and not mid-slide, and
			// only once the tap has ended.
			if (!_visible || !_interactable || _inProgress || args.State != Gesture.GestureState.Ended)
				return;
			
			Hide(callback: null, backEffect: true);
		};
		
		_panel = new GameObject("Panel").AddComponent<StackPanel>();
		_panel.transform.parent = _back.transform;
		_panel.transform.localPosition = new Vector3(-20, 0, -0.2f);
		_panel.SortingOrder = ORDER;
		
		_panel.Offset = OFFSET;
		_panel.Load();
		
		_icon = new GameObject("Icon").AddComponent<KSprite>();
		_icon.Load("Atlases/Quest/Quest", "QuestTimer");
		
		_timer = new GameObject("Timer").AddComponent<KText>();
		_timer.FontPath = "Fonts/RALXB";
		_timer.FontSize = OFFSET;
		_timer.Text = "00:00:00";
		_timer.Load();
		
		_text = new GameObject("Text").AddComponent<KText>();
		_text.MaxWidth = _back.Size.x * 0.9f - 40;
		_text.FontPath = "Fonts/OfficinaSerifC-Bold";
		_text.FontSize = 30;
		_text.Color = Color.black;
		_text.Load();
		
		_offset = new GameObject("Offset").AddComponent<PanelOffset>();
		_offset.Load();
		
		_rewardIcon = new GameObject("RewardIcon").AddComponent<KSprite>();
		_rewardIcon.Load("Atlases/Quest/Quest", "tokensBundle1");
		
		// The content is built while the background is still active; only after that is the
		// background hidden.
		if (CurrentStatus == Status.ActiveQuest)
			SetQuestView();
		else
			SetWaitingView();
		
		_back.gameObject.SetActive(false);
		
		_button = new GameObject("QuestButton").AddComponent<KSpriteButton>();
		_button.transform.parent = transform;
		_button.SortingOrder = ORDER;
		_button.CollectionPath = "Atlases/Quest/Quest";
		_button.NormalSpritePath = "QuestButton";
		_button.Load();
		// Puts the button on the GUI bottom line; the y is taken relative to the root, which sits
		// at the screen centre.
		_button.transform.localPosition = new Vector3(OFFSET, GameConst.GUI_BOTTOM - Help.ScreenCenter.y, -0.5f);
		_button.OnPressed += (sender, e) => {
			if (_inProgress || !_interactable)
				return;

			SetVisible(!_visible, backEffect: true);
		};
		_button.GetComponent<TapGesture>().TimeLimit = 0.5f;
		
		_star = new GameObject("Star").AddComponent<KSprite>();
		_star.transform.parent = _button.transform;
		_star.transform.localPosition = new Vector3(-36, -5, -0.1f);
        _star.SortingOrder = ORDER;
		_star.Load("Atlases/Quest/Quest", "QuestStar");
		
		// Both calls pass force, because the fields already hold these values and would otherwise
		// return early. Forcing the hide runs OnHide twice, which deactivates the background,
		// frees the back catcher and snaps the root to _max_x. Forcing the button also bypasses
		// the consul-tutorial block.
		SetVisible(false, false, true);
		SetButtonVisible(true, false, true);
	}
	
	public override int SortingOrder
	{
		get
		{
			return base.SortingOrder;
		}
		// _progress, _rewardText and _rewardTitle exist only after the quest view has been built
		// once, so each is null-checked.
		set
		{
			if (_back != null)
				_back.SortingOrder = value;
			
			if (_panel != null)
				_panel.SortingOrder = value;
			
			if (_progress != null)
				_progress.SortingOrder = value;
			
			if (_rewardText != null)
				_rewardText.SortingOrder = value;
			
			if (_rewardTitle != null)
				_rewardTitle.SortingOrder = value;
			
			base.SortingOrder = value;
		}
	}
	
	public Action OnBackButtonPressed
	{
		get
		{
			// The back key hides the panel only while it is interactive, so it cannot cut the
			// completion sequence short.
			return () => {
				if (_interactable)
					Hide();	
			};
		}
	}
	
	private void Update()
	{
		// The status is read before this frame can switch views. A new-quest flag is consumed only
		// in a frame without a switch; after a switch it stays set and is handled on the next
		// frame.
		Status stat = CurrentStatus;
		
		TimeSpan time = QuestManager.Instance.TimeLeft;
		// Hours come from TotalHours and do not wrap at 24: 26 h 5 m 9 s shows as "26:05:09".
		_timer.Text = string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);

		if (QuestManager.Instance.CurrentQuest == null)
		{
			if (CurrentStatus == Status.ActiveQuest)
				SetWaitingView();
		}
		else
		{
			if (CurrentStatus == Status.Waiting)
				SetQuestView();
		}
		
		if (_progress != null && _progress.gameObject.activeInHierarchy)
			_progress.Text = GetProgressText();
		
		// CompleteQuest clears the flag itself, so the sequence starts only once per completion.
		if (QuestManager.Instance.QuestCompleted)
			CompleteQuest();
		
		if (QuestManager.Instance.NewQuestCreated && stat == CurrentStatus)
		{
			if (CurrentStatus == Status.ActiveQuest)
			{
				QuestManager.Instance.NewQuestCreated = false;
				SetQuestData();
			}
		}
	}
	
	private void SetQuestData()
	{
		_rewardIcon.gameObject.SetActive(true);
		_rewardText.gameObject.SetActive(true);
		
		// Picks the bundle sprite by reward: 50 or more gives bundle 3, 30 to 49 gives bundle 2,
		// anything lower gives bundle 1; a reward of 40 picks bundle 2.
		if (QuestManager.Instance.CurrentQuest.Reward >= 50)
			_rewardIcon.SpriteName = "tokensBundle3";
		else if (QuestManager.Instance.CurrentQuest.Reward >= 30)
			_rewardIcon.SpriteName = "tokensBundle2";
		else
			_rewardIcon.SpriteName = "tokensBundle1";
		
		// The localized quest text is a format string whose {0} receives the formatted target
		// value.
		_text.Text = string.Format(LangLibrary.GetText(QuestManager.Instance.CurrentQuest.Key),
		                           Help.FormatMoney(QuestManager.Instance.CurrentQuest.TargetValue));
		_text.Label.Update();

		// The "+0" format prefixes a plus sign: 25 becomes "+25".
		_rewardText.Text = QuestManager.Instance.CurrentQuest.Reward.ToString("+0");
		// The reward text is a child of the reward icon and sits toward its upper right corner.
		_rewardText.transform.localPosition = new Vector3(_rewardIcon.Size.x * 0.5f - 10, _rewardIcon.Size.y * 0.5f + 5, -4);
		
		Sort();
	}
	
    private string GetProgressText()
    {
        string s = "{0} / {1}";
        // Progress counts from the starting value: start 1000, current 1500 and target 3000 give
        // "500 / 2000" before money formatting.
        return string.Format(s, Help.FormatMoney(QuestManager.Instance.CurrentValue - QuestManager.Instance.StartingValue),
                             Help.FormatMoney(QuestManager.Instance.TargetValue - QuestManager.Instance.StartingValue));
    }
	
	private void CompleteQuest()
	{
		// Clearing the flag first keeps the next Update from starting the sequence again; turning
		// interaction off blocks tap, pan, button and back key until the final hide.
		QuestManager.Instance.QuestCompleted = false;
		_interactable = false;
		
		// The callback runs once the slide-in ends, or at once if the panel is already shown.
		Show(true, (sender, args) => {
			
			KSprite _stamp = new GameObject("Stamp").AddComponent<KSprite>();
			_stamp.transform.parent = _back.transform;
			_stamp.SortingOrder = ORDER;
			// The stamp is placed 360 units below the progress text and slightly in front of it.
			_stamp.transform.localPosition = _progress.transform.localPosition + new Vector3(0, -360, -0.3f);
			_stamp.Load("Atlases/Quest/Quest", "Stamp");
			_stamp.ActionsLocalMode = true;
			
			KText _stampText = new GameObject("text").AddComponent<KText>();
			_stampText.transform.parent = _stamp.transform;
	        _stampText.SortingOrder = ORDER;
			_stampText.transform.localPosition = new Vector3(0, 7, -0.1f);
			_stampText.FontPath = "Fonts/OfficinaSerifC-Bold";
			_stampText.FontSize = 32;
			_stampText.Color = Color.white;
			_stampText.Text = LangLibrary.GetText("Quest.Completed");
			_stampText.Load();
			
			_stamp.transform.localRotation = Quaternion.Euler(0, 0, 5);
			
			Animations.Stamp(_stampText);
			// Once the stamp animation finishes, a money puff is launched. When the puff finishes,
			// the panel hides; the quest values are reset only after that slide-out ends.
			Animations.Stamp(_stamp, () => {
				Action cb = () => {
					Hide(true, (s, a) => {
						_interactable = true;
						QuestManager.Instance.StartingValue = 0;
						QuestManager.Instance.TargetValue = 0;
						Destroy(_stamp.gameObject);
		
						// With the quest cleared, the next Update switches to the waiting view.
						QuestManager.Instance.CurrentQuest = null;
					}, false);
				};
				
				// The puff receives half the reward by integer division (25 gives 12). It flies to
				// the gameplay coins position, or above the top centre when there is no Gameplay
				// instance.
				MoneyPuff.Show(MoneyPuff.Types.Crystals, QuestManager.Instance.CurrentQuest.Reward / 2,
				               Help.Translate(_rewardIcon.transform.position, 0, 0, -5),
				               Gameplay.Instance == null ? new Vector3(Help.ScreenCenter.x, Help.TargetScreenMax.y + 50, -10) : Gameplay.Instance.CoinsPosition,
				               0f, cb, 0, 2);
				
				SoundManager.Instance.PlaySfx("Audio/SFX/task_completed");
			});			
		});
	}
	
	/// <summary>
	/// Rebuilds the panel as icon, text, timer, a 200-high spacer and the reward icon. Quest-only
	/// parts are hidden if they have been created, and the reward icon is hidden in all cases.
	/// </summary>
	private void SetWaitingView()
	{
        CurrentStatus = Status.Waiting;
		_panel.Clear();
		_panel.Offset = 50;
		
		// Resets the icon scale for the waiting view; the quest view does not set it.
		_icon.transform.localScale = new Vector3(1, 1, 1);
		_icon.SpriteName = "QuestTimer";
		
		_text.Text = LangLibrary.GetText("Quests.Wait");
		_timer.Color = Color.black;
		
		if (_progress != null)
			_progress.gameObject.SetActive(false);
		
		if (_rewardTitle != null)
			_rewardTitle.gameObject.SetActive(false);
		
		_rewardIcon.gameObject.SetActive(false);
		
		_offset.Height = 200;
		
		if (_rewardText != null)
			_rewardText.gameObject.SetActive(false);
		
		_panel.AddChild(_icon);
		_panel.AddChild(_text);
		_panel.AddChild(_timer);
		_panel.AddChild(_offset);
		_panel.AddChild(_rewardIcon);
		
		Sort();
	}
	
	/// <summary>
	/// Lays out the panel, then nudges children: the icon moves down 20 and the text down 9, and z
	/// offsets bring the texts in front.
	/// </summary>
	private void Sort()
	{
		_panel.Sort();
		
		_icon.transform.Translate(0, -20, 0.1f);
		_timer.transform.Translate(0, 0, -4f);
		_text.transform.Translate(0, -9, -2);
		
		if (_rewardTitle != null)
			_rewardTitle.transform.Translate(0, 0, -2);
			
		if (_progress != null)
			_progress.transform.Translate(0, 0, -4f);
	}
	
	/// <summary>
	/// Creates the quest-only texts on first use and reactivates them later. The panel order is
	/// icon, timer, text, progress, a 100-high spacer, title and reward icon. SetQuestData then
	/// fills the texts and re-sorts.
	/// </summary>
	private void SetQuestView()
	{
        CurrentStatus = Status.ActiveQuest;
		_panel.Clear();
		_panel.Offset = OFFSET;
		
		_icon.SpriteName = "Star";
		_timer.Color = Color.white;
		
		if (_progress == null)
		{
			_progress = new GameObject("Progress").AddComponent<KText>();
			_progress.FontPath = "Fonts/RALXB";
			_progress.FontSize = 34;
			_progress.Color = Color.black;
			_progress.Text = "0 / 0";
			_progress.MaxWidth = _back.Size.x * 0.9f - 40;
			_progress.Load();
		}
		else
			_progress.gameObject.SetActive(true);
		
		_offset.Height = 100;
		
		if (_rewardText == null)
		{
			_rewardText = new GameObject("Reward").AddComponent<KText>();
			// The reward text is parented to the icon rather than added to the panel, so it moves
			// with the icon.
			_rewardText.transform.parent = _rewardIcon.transform;
	        _rewardText.SortingOrder = ORDER;
			_rewardText.FontPath = "Fonts/RALXB";
			_rewardText.FontSize = OFFSET;
			_rewardText.Color = Color.white;
			_rewardText.Load();
		}
		else
			_rewardText.gameObject.SetActive(true);
		
		if (_rewardTitle == null)
		{
			_rewardTitle = new GameObject("Title").AddComponent<KText>();
			_rewardTitle.FontPath = "Fonts/OfficinaSerifC-Bold";
			_rewardTitle.FontSize = 30;
			_rewardTitle.Text = LangLibrary.GetText("Quests.Reward");
			_rewardTitle.Color = Color.black;
			_rewardTitle.Load();
		}
		else
			_rewardTitle.gameObject.SetActive(true);

		
		_panel.AddChild(_icon);
		_panel.AddChild(_timer);
		_panel.AddChild(_text);
		_panel.AddChild(_progress);
		_panel.AddChild(_offset);
		
		_panel.AddChild(_rewardTitle);
		_panel.AddChild(_rewardIcon);
		
		SetQuestData();
	}
	
	public void UpdateLocalization()
	{
        // Mirrors the text chosen by SetWaitingView and SetQuestData, using the current language.
        _text.Text = QuestManager.Instance.CurrentQuest == null ?
			LangLibrary.GetText("Quests.Wait") : string.Format(LangLibrary.GetText(QuestManager.Instance.CurrentQuest.Key),
                                                               Help.FormatMoney(QuestManager.Instance.CurrentQuest.TargetValue));
        _text.Label.Update();
 
        // Reward texts are refreshed only while a quest exists.
        if (QuestManager.Instance.CurrentQuest != null)
        {
            _rewardText.Text = QuestManager.Instance.CurrentQuest.Reward.ToString("+0");
            _rewardTitle.Text = LangLibrary.GetText("Quests.Reward");
        }
        
        Sort();
    }
	
	public void HideButtonImmediately()
	{
		HideButton(false);
	}
    
    public void FixButtonPosition()
    {
        // Recomputes only the button's y using the same formula as at load, keeping its x and z.
        _button.transform.localPosition = new Vector3(_button.transform.localPosition.x, GameConst.GUI_BOTTOM - Help.ScreenCenter.y, _button.transform.localPosition.z);
    }
    
	protected void OnShow(bool beforeTransition, bool checkQuest = true)
	{
		// Before the slide, the background is shown and this control is registered with the
		// back-button helper; the quest check can be skipped through checkQuest.
		if (beforeTransition)
		{
			_inProgress = true;
			_back.gameObject.SetActive(true);
			BackButtonHelper.Instance.Add(this);

            if (checkQuest)
                QuestManager.Instance.CheckQuest();
		}
		else
		{
			_inProgress = false;
            // The tutorial flag is cleared before adding the steps, so these two steps are queued
            // only once.
            if(Alpha.Player.RealPlayer.IsQuestTutorial)
            {
                Alpha.Player.RealPlayer.IsQuestTutorial = false;
                TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Quests"), LangLibrary.GetTutorial("mm_tutorial_17"));
		
				TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.Notification"), LangLibrary.GetTutorial("mm_tutorial_29"), () =>
                {
                    ralnoBex.LocalNotifications.Instance.Init();
                });
            }			
		}
		
	}
	
	protected void OnHide(bool beforeTransition)
	{
		if (beforeTransition)
		{
			_inProgress = true;
		}
		else
		{
			_inProgress = false;
			// The background is hidden and the back catcher freed only after the slide-out, so the
			// panel stays visible while it moves.
			_back.gameObject.SetActive(false);
			BackButtonHelper.Instance.Free(this);
		}
	}
	
	private void OnPanStateChanged(object sender, GestureStateChangeEventArgs e)
	{
		// Drags are ignored while the button is hidden or the completion sequence runs.
		if (!_buttonVisible || !_interactable)
			return;
		
		PanGesture pan = (PanGesture)sender;
		
		switch (e.State)
		{
		case Gesture.GestureState.Began:
			// Stops any tag-1 slide so the finger takes over from the animation.
			StopAction(1);
			_pan_dx = transform.localPosition.x - Alpha.SceneController.Instance.camera.ScreenToWorldPoint(pan.ScreenPosition).x;
			break;
		case Gesture.GestureState.Changed:
			float touch_x = Alpha.SceneController.Instance.camera.ScreenToWorldPoint(pan.ScreenPosition).x;
			
			Vector3 pos = transform.localPosition;
			pos.x = Mathf.Clamp(_pan_dx + touch_x, _min_x, _max_x);
			
			// The background becomes active as soon as the root leaves the hidden position.
			_back.gameObject.SetActive(pos.x != _max_x);
			
			transform.localPosition = pos;
			break;
		case Gesture.GestureState.Ended:
			_pan_dx = -1;
			
			// A last movement of 5 or more to the right closes the panel and 5 or more to the left
			// opens it. Otherwise the midpoint decides: with _min_x 424 and _max_x 984 the
			// midpoint is 704, so a release at x 650 opens it.
			if (pan.WorldDeltaPosition.x >= 5)
				SetVisible(false, force: true);
			else if (pan.WorldDeltaPosition.x <= -5)
				SetVisible(true, force: true);
			else
				SetVisible(transform.localPosition.x <= _min_x + (_max_x - _min_x) * 0.5f, force: true);
			
			break;
		}
	}
	
	private void SetVisible(bool visible, bool animate = true, bool force = false, EventHandler callback = null, bool checkQuest = true, bool backEffect = false)
	{
		// When nothing changes and force is off, the callback still runs at once and nothing
		// moves.
		if (_visible == visible && !force) 
		{
			if (callback != null)
				callback.Invoke(this, null);
			
			return;
		}
		
		_visible = visible;
		
		if (_visible)
			OnShow(true, checkQuest);
		else
			OnHide(true);
		
		StopAction(1);
		
		Vector3 target = transform.localPosition;
		target.x = visible ? _min_x : _max_x;
			
		if (animate)
        {
            SoundManager.Instance.PlaySfx("Audio/SFX/window_open", false);

			Alpha.ActionInterval pos = new Alpha.ActionEaseExponentialOut(new Alpha.ActionPositionTo(target, 0.42f));
			
			if (backEffect) {
				pos = new Alpha.ActionEaseBackIn(pos, 0.5f);
			}
			
			// Once the move ends, the post-transition hook runs with the current _visible, then
			// the callback.
			Alpha.ActionInterval ac = new Alpha.ActionSequence(pos, new Alpha.ActionCallFunc(t => {
                if (_visible)
                    OnShow(false);
                else
                    OnHide(false);
				
				if(callback != null)
					callback.Invoke(this, null);
			}));
			
			// Tag 1 lets later calls and pans cancel this slide through StopAction(1).
			ac.Tag = 1;
			RunAction(ac);
		}
		else
		{
			if (_visible)
				OnShow(false, checkQuest);
			else
				OnHide(false);
			
			transform.localPosition = target;
			
			if(callback != null)
				callback.Invoke(this, null);
		}
	}

	private void SetButtonVisible(bool visible, bool animate = true, bool force = false, EventHandler callback = null)
	{
		// The early return applies when the state is unchanged or when showing during the consul
		// tutorial, and only if force is off.
		if (_buttonVisible == visible || (Alpha.Player.RealPlayer.IsConsulTutorial && visible))
			if (!force)
			{
				if (callback != null)
					callback.Invoke(this, null);
				
				return;
			}

		_buttonVisible = visible;
		
		// Color is saved and restored around the State change so the switch leaves the current
		// opacity in place.
		Color c = _button.Color;
		_button.State = visible ? KButton.States.Normal : KButton.States.Disabled;
		_button.Color = c;
		
		_button.StopAction(2);
		_star.StopAction(2);

		if (animate)
		{
			// The button is activated before fading in, and deactivated only after the fade-out
			// finishes.
			if (visible)
				_button.gameObject.SetActive(true);
			
			Alpha.ActionInterval ac = new Alpha.ActionSequence(new Alpha.ActionEaseExponentialOut(new Alpha.ActionOpacityTo(visible ? 1 : 0, 0.5f)),
			                                                   new Alpha.ActionCallFunc(t => {
				if (!visible)
					_button.gameObject.SetActive(false);
				
				if(callback != null)
					callback.Invoke(this, null);
			}));
			
			ac.Tag = 2;
			_button.RunAction(ac);				
			
			// The star fades over the same 0.5 seconds, with no callback of its own.
			ac = new Alpha.ActionEaseExponentialOut(new Alpha.ActionOpacityTo(visible ? 1 : 0, 0.5f));
			ac.Tag = 2;
			_star.RunAction(ac);
		}
		else
		{
			_button.gameObject.SetActive(visible);
			
			_button.Color = Help.SetOpacity(_button.Color, visible ? 1 : 0);
			_star.Color = Help.SetOpacity(_star.Color, visible ? 1 : 0);
			
			if(callback != null)
				callback.Invoke(this, null);
		}
	}
	
	public bool ButtonVisible { get { return _buttonVisible; } }
	public bool ContentVisible { get { return _visible; } }
	
	/// <summary>
	/// Thin wrappers that never force; repeat calls with an unchanged state only invoke the
	/// callback.
	/// </summary>
	public void Show(bool animate = true, EventHandler callback = null, bool checkQuest = true) { SetVisible(true, animate, callback: callback, checkQuest: checkQuest); }
	public void Hide(bool animate = true, EventHandler callback = null, bool backEffect = false) { SetVisible(false, animate, callback: callback, backEffect: backEffect); }
	
	public void ShowButton(bool animate = true) { SetButtonVisible(true, animate); }
	public void HideButton(bool animate = true) { SetButtonVisible(false, animate); }
}
