/*
 * Builds the castle screen and drives its level display. Load creates a background sprite whose
 * tap plays a shout, places castle and village prefabs under it, and adds a level counter to the
 * gameplay top panel. UpdateLevel, AnimateIn and AnimateOut use the objects Load creates, so Load
 * must run before any of them. Load also registers the screen as a back-button catcher, OnDestroy
 * removes it, and a back press invokes the central gameplay button.
 */
using UnityEngine;
using Alpha;
using TouchScript.Gestures;
using System;
using Action = System.Action;

public class CastleScreen : KGUI, IBackCatcher {

	KSprite _back;
	Castle _castle;
	Village _village;
	KSprite _counterBack;
	KText _counter;
	int _level;

	public int Level {
		get {return _level;}
		// Clamps the value to 1..Castle.LEVELS, so 0 becomes 1 and anything above LEVELS becomes
		// LEVELS.
		set {_level = value; 
			if (_level <= 1) _level = 1;
			else if (_level > Castle.LEVELS) _level = Castle.LEVELS;
		}
	}

	#region Initialize
	public void Load(bool animate) {
		Level = Castle.LEVEL;

		// With animate set, the counter and castle start one level below the clamped Level, and a
		// later UpdateLevel brings them up to Level. That value is not clamped, so Level 1 shows
		// 0.
		int lvl = animate ? Level - 1 : Level;

		transform.position = Help.ScreenCenter; 

		_back = new GameObject("Back").AddComponent<KSprite>();             
		_back.transform.parent = transform;                                 
		_back.transform.localPosition = Vector3.zero;                       
		_back.Load("Atlases/Castle/Castle","CastleBack");

		BoxCollider2D collider = _back.gameObject.AddComponent<BoxCollider2D>();

		// Shrinks the tap area's height by 500 units from the size the collider gets by default.
		collider.size -= new Vector2(0,500);

		TapGesture tap = _back.gameObject.AddComponent<TapGesture>();
		tap.StateChanged += (object sender, GestureStateChangeEventArgs e) => {
			if (tap.State != Gesture.GestureState.Ended)
				return;
			SoundManager.Instance.PlayVoice(Audio.CastleShoutSfx);
		};

		_castle = Instantiate(Resources.Load<Castle>("Prefabs/Castle"));      
		_castle.transform.parent = _back.transform;                                 
		_castle.transform.localPosition = new Vector3(7,-194,-1);  

		_village = Instantiate(Resources.Load<Village>("Prefabs/Village"));      
		_village.transform.parent = _back.transform;                                 
		_village.transform.localPosition = new Vector3(0,-327,-0.1f); 
		

		Vector3 cntPos = Gameplay.Instance.TurnsPosition;
		// Uses the turns counter position but puts the counter 0.5 further along z than the top
		// panel.
		cntPos.z = Gameplay.Instance.TopPanel.transform.position.z + 0.5f;
		_counterBack = new GameObject("CounterBack").AddComponent<KSprite>();
		_counterBack.transform.parent = Gameplay.Instance.TopPanel.transform;
		_counterBack.transform.position = cntPos;
		_counterBack.Load("Atlases/Castle/Castle","LvlBack");

		_counter = new GameObject("Level").AddComponent<KText>();
		_counter.transform.parent = _counterBack.transform;
		_counter.transform.localPosition = new Vector3(0,-53,-0.1f);
		_counter.FontPath = "Fonts/RALXB";
		_counter.FontSize = 48;
		_counter.Text = lvl.ToString();
		_counter.Color = Palette.BrightYellow;
		_counter.Load();

		// The counter background starts squashed to 0.35 in height. AnimateIn moves it down 50
		// units and scales it back to 1.
		_counterBack.transform.localScale = new Vector3(1,.35f,1);

		base.Load();

		// Castle must set at last for now
		_castle.SetLevel(lvl);
		
		BackButtonHelper.Instance.Add(this);
	}

	public void UpdateLevel(bool animate) {
		_counter.Text = Level.ToString();
		_castle.SetLevel(Level,animate);
		// Achievements are only bumped when Level equals one of these exact values, and each call
		// at that level bumps them again.
		if (Level == Castle.GOLD_AFTER)
			AchievementProgress.IncreaseBy(Achievements.MasterBuilder,1);
		else if (Level == Castle.LEVELS)
			AchievementProgress.IncreaseBy(Achievements.ChiefArchitect,1);
	}
	#endregion

	#region Animations
	public void AnimateIn(Action callback) {

		// Starts half a screen above the top edge and slides to the screen center in 0.7 seconds.
		// The counter pops in only after the slide ends.
		transform.position = new Vector3(Help.ScreenCenter.x,Help.ScreenSize.y * 1.5f,-1);

		RunAction(new ActionSequence(new ActionEaseExponentialOut(new ActionPositionTo(Help.ScreenCenter + new Vector3(0,0,-1),0.7f)),
			new ActionCallFunc(fu => {
				_counterBack.RunAction(new ActionEaseElasticOut(new ActionUnion(
					new ActionPositionBy(0,-50,0,0.4f),
					new ActionScaleTo(1,0.4f)),Mathf.PI / 4));
				if (callback != null) callback();
			})));
	}

	public void AnimateOut(Action callback) {
		_counterBack.RunAction(new ActionSequence(new ActionEaseBackIn(new ActionUnion(
				new ActionPositionBy(0,50,0,0.3f),
				new ActionScaleTo(1,0.35f,0.3f)),1.70158f),
			new ActionCallFunc(fu => {
				// The counter background belongs to the top panel, not to this screen, so it has
				// to be destroyed here.
				Destroy(_counterBack.gameObject);
			})));
		RunAction(new ActionSequence(new ActionEaseExponentialOut(new ActionPositionTo(Help.ScreenCenter.x,Help.ScreenSize.y * 1.5f,-1,0.9f)),
			new ActionCallFunc(fu => {
				if (callback != null) callback();
			})));
	}
	#endregion

	protected override void OnDestroy() {
		// Undoes the registration made at the end of Load.
		BackButtonHelper.Instance.Free(this);
		base.OnDestroy();
	}

	#region IBackCatcher implementation

	public System.Action OnBackButtonPressed {
		get {
			return () =>
			{
				Gameplay.Instance.CentralButton.InvokePress();
			};
		}
	}

	#endregion
}
