/*
 * Builds a paged character gallery. Load creates a title, one NpcControl per entry of IDS (six per
 * page in two rows of three), an unlocked counter, two arrows, page dots and a horizontal flick
 * gesture on the shared background, then makes itself the root control and back-button catcher and
 * plays the intro. Arrows and flicks both go through SwitchToPage, which clamps the page, updates
 * dots and arrows, and slides the content with touch off until the slide ends. Close fades
 * everything out and destroys the object, and OnDestroy removes what was added to the background.
 */
using System;
using Alpha;
using SmartLocalization;
using TouchScript.Gestures;
using UnityEngine;
using Action = System.Action;

public class GalleryControl : KGUI, IBackCatcher, IGameState {
	/// <summary>
	/// Order here is display order: index i lands on page i/6. The 24 entries fill exactly PAGES
	/// pages of NPCS_ON_PAGE.
	/// </summary>
	public static readonly int[] IDS = new int[]{1, 6, 16, 5, 8, 14, 9, 13, 20, 19, 10, 25, 4, 12, 23, 22, 18, 17, 7, 21, 11, 3, 2, 15};
	private const int NPCS_ON_PAGE = 6;
	private const int PAGES = 4;

	private KText _title;
	private KText _counter;
	private NpcControl[] _npcs;
	private Transform _pages;
	private KSpriteButton _leftArrow;
	private KSpriteButton _rightArrow;
	private KSprite[] _dots;
	private int _activePage;
	/// <summary>
	/// The extra 50 keeps a neighbouring page fully off screen.
	/// </summary>
	private readonly float _pageWidth = Help.ScreenSize.x + 50;

	private FlickGesture _flick;
	private BoxCollider2D _backCollider;

	public override void Load() {
		_title = new GameObject("Title").AddComponent<KText>();
		_title.transform.parent = transform;
		_title.FontPath = "Fonts/OfficinaSerifC-Bold";
		_title.FontSize = 35;
		// Starts fully transparent so AnimateIn can fade it in; the counter below does the same.
		_title.Color = new Color(0, 0, 0, 0);
		_title.Text = LangLibrary.GetText("Persons.Title");
		_title.Load();
		_title.transform.localPosition = new Vector3(0, 380, -3);

		var n = 0;
		_npcs = new NpcControl[IDS.Length];
		_pages = new GameObject("Content").transform;
		_pages.parent = transform;
		_pages.transform.localPosition = new Vector3(0, 0, 0);
		for (var i = 0; i < IDS.Length; i++) {
			var npc = new GameObject("Person" + IDS[i]).AddComponent<NpcControl>();
			npc.transform.parent = _pages.transform;
			var x = i%3;
			var y = i%NPCS_ON_PAGE;
			// Example: i=7 gives x=1, so -200, plus one page width (7/6=1), and y=1, below 3, so
			// the top row at 150. Using i%3 for the column works because six is a multiple of
			// three.
			npc.transform.localPosition = new Vector3((x == 0 ? 0 : (x == 1 ? -200 : 200)) + (i/NPCS_ON_PAGE*_pageWidth), y < 3 ? 150 : -150, 0);
			// Load reports whether the person is unlocked; the total feeds the "n/total" counter.
			var unlocked = npc.Load(IDS[i]);
			if (unlocked) { n += 1;}
			_npcs[i] = npc;
		}

		_counter = new GameObject("Counter").AddComponent<KText>();
		_counter.transform.parent = transform;
		_counter.FontPath = "Fonts/OfficinaSerifC-Bold";
		_counter.FontSize = 24;
		_counter.Color = new Color(0, 0, 0, 0);
		_counter.Text = string.Format("{0}/{1}", n, IDS.Length);
		_counter.Load();
		_counter.transform.localPosition = new Vector3(0, 340, -3);

		_leftArrow = new GameObject("LeftArrow").AddComponent<KSpriteButton>();
		_leftArrow.transform.parent = transform;
		_leftArrow.transform.position = new Vector3(Help.TargetScreenZero.x, Help.ScreenCenter.y, -1.5f);
		_leftArrow.CollectionPath = "Atlases/Gameplay/Gameplay";
		_leftArrow.NormalSpritePath = "GalleryArrow";
		_leftArrow.NormalColor = Palette.WhiteTransparent;
		_leftArrow.Load();
		_leftArrow.OnPressed += delegate { SwitchToPage(_activePage - 1); };
		_rightArrow = new GameObject("RightArrow").AddComponent<KSpriteButton>();
		_rightArrow.transform.parent = transform;
		_rightArrow.transform.Rotate(0, 0, 180);
		_rightArrow.transform.position = new Vector3(Help.TargetScreenMax.x, Help.ScreenCenter.y, -1.5f);
		_rightArrow.CollectionPath = "Atlases/Gameplay/Gameplay";
		_rightArrow.NormalSpritePath = "GalleryArrow";
		_rightArrow.Load();
		_rightArrow.OnPressed += delegate { SwitchToPage(_activePage + 1); };

		// The collider gives the background a touch area so the flick gesture on it can fire; both
		// are destroyed in OnDestroy.
		_backCollider = Gameplay.Instance.Back.gameObject.AddComponent<BoxCollider2D>();

		_flick = Gameplay.Instance.Back.gameObject.AddComponent<FlickGesture>();
		_flick.Direction = FlickGesture.GestureDirection.Horizontal;
		_flick.Flicked += OnFlick;
			
		_dots = new KSprite[PAGES];
		for (var i = 0; i < _dots.Length; i++) {
			var dot = new GameObject("dot").AddComponent<KSprite>();
			dot.transform.parent = transform;
			// Centres the row: with four dots the offsets are -1.5 to 1.5, so x is -60, -20, 20,
			// 60.
			dot.transform.localPosition = new Vector3(40*((_dots.Length - 1)*-0.5f + i), -300, 0);
			dot.gameObject.layer = Layer;
			dot.SortingOrder = SortingOrder;
			dot.Color = Palette.WhiteTransparent;
			// The first dot starts active because _activePage starts at 0.
			dot.Load("Atlases/Gameplay/Gameplay", (i == 0 ? "GalleryDot" : "GalleryDotInactive"));

			_dots[i] = dot;
		}
		
		base.Load();
		GameSession.Current.State = GameSession.States.Gallery;
		Gameplay.Instance.RootControl = this;
		Gameplay.Instance.CentralButton.SetType(CentralButton.Types.Audience);
		
		BackButtonHelper.Instance.Add(this);
		AnimateIn();
	}

	private void OnFlick(object sender, EventArgs e) {
		// A rightward flick (positive x) shows the previous page; a flick with zero x does
		// nothing.
		if (_flick.ScreenFlickVector.x > 0) {
			SwitchToPage(_activePage - 1);
		} else if (_flick.ScreenFlickVector.x < 0) {
			SwitchToPage(_activePage + 1);
		}
	}

	private void SwitchToPage(int p) {
		// Clamping means a flick past either end returns early without touching touch input.
		if (p < 0) { p = 0; }
		if (p >= PAGES) { p = PAGES - 1; }
		if (p == _activePage) { return; }

		// Touch stays off during the slide and is turned back on only by the callback at the end
		// of the sequence.
		SceneController.Instance.TouchEnabled = false;
		_dots[_activePage].Sprite.SetSprite("GalleryDotInactive");
		_activePage = p;
		_dots[_activePage].Sprite.SetSprite("GalleryDot");

		// Callers move one page at a time, so arrow visibility changes only when arriving at or
		// leaving an edge page.
		switch (p) {
			case 0:
				_leftArrow.NormalColor = Palette.WhiteTransparent;
				_leftArrow.RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.5f));
				break;
			case 1:
				_leftArrow.NormalColor = Color.white;
				_leftArrow.RunAction(new ActionColorTo(Color.white, 0.5f));
				break;
			case PAGES - 2:
				_rightArrow.NormalColor = Color.white;
				_rightArrow.RunAction(new ActionColorTo(Color.white, 0.5f));
				break;
			case PAGES - 1:
				_rightArrow.NormalColor = Palette.WhiteTransparent;
				_rightArrow.RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.5f));
				break;
		}
		// Cancels any slide still running before starting the new one.
		_pages.StopAllActions();
		// The content moves left by one page width per page, e.g. page 2 ends at -2*_pageWidth.
		_pages.RunAction(new ActionSequence(
			new ActionEaseExponentialOut(new ActionPositionTo(-_pageWidth*p, 0, 0, 0.5f)),
			new ActionCallFunc(delegate {
				SceneController.Instance.TouchEnabled = true;
			})
		));
	}

	public void AnimateIn() {
		_title.RunAction(new ActionColorTo(Color.black, 0.5f));
		_counter.RunAction(new ActionSequence(
			new ActionDelay(0.2f),
			new ActionColorTo(Palette.DarkBack, 0.5f)
		));
		// Only the first page's people fade in, since the gallery opens on page 0.
		for (var i = 0; i < NPCS_ON_PAGE; i++) {
			_npcs[i].Color = Palette.WhiteTransparent;
			_npcs[i].RunAction(new ActionSequence(
				new ActionDelay(0.2f + (float) Help.Random.NextDouble()*0.4f),
				new ActionColorTo(Color.white, 0.5f)
			));
		}
		
		for (var i = 0; i < PAGES; i++) {
			_dots[i].RunAction(new ActionSequence(
				new ActionDelay(0.5f + 0.1f*i),
				new ActionColorTo(Color.white, 0.4f)
			));
		}
		
		// The left arrow stays hidden because the gallery opens on the first page.
		_leftArrow.Color = Palette.WhiteTransparent;
		_rightArrow.Color = Palette.WhiteTransparent;
		_rightArrow.RunAction(new ActionSequence(
			new ActionDelay(0.6f),
			new ActionColorTo(Color.white, 0.5f)
		));
	}

	public void AnimateOut(Action callback) {
		_leftArrow.RunAction(new ActionColorTo(Palette.WhiteTransparent, 0.5f));
		_rightArrow.RunAction(new ActionSequence(
			new ActionDelay(0.1f),
			new ActionColorTo(Palette.WhiteTransparent, 0.5f)
		));
		
		for (var i = 0; i < PAGES; i++) {
			_dots[i].RunAction(new ActionSequence(
				new ActionDelay(0.1f*i),
				new ActionColorTo(Palette.WhiteTransparent, 0.4f)
			));
		}
		
		for (var i = 0; i < _npcs.Length; i++) {
			_npcs[i].RunAction(new ActionSequence(
				new ActionDelay(0.2f + (float) Help.Random.NextDouble()*0.4f),
				new ActionColorTo(Palette.WhiteTransparent, 0.5f)
			));
		}
		
		_counter.RunAction(new ActionSequence(
			new ActionDelay(0.4f),
			new ActionOpacityTo(0, 0.5f)
		));
		
		// This fade ends at 1.1 s, no earlier than any other fade here, so the callback and
		// destruction run after everything has faded.
		_title.RunAction(new ActionSequence(
			new ActionDelay(0.6f),
			new ActionOpacityTo(0, 0.5f),
			new ActionCallFunc(delegate {
				if (callback != null) { callback(); }
				Destroy(gameObject);
			})
		));
	}

	public override void Close(Action callBack) {
		AnimateOut(callBack);
	}

	/// <summary>
	/// The collider and gesture live on the shared background object, so they must be removed here,
	/// not with this object.
	/// </summary>
	protected override void OnDestroy() {
		Destroy(_backCollider);
		Destroy(_flick);
		BackButtonHelper.Instance.Free(this);
		base.OnDestroy();
	}

	public Action OnBackButtonPressed {
		// Back behaves exactly like pressing the central button.
		get { return () => { Gameplay.Instance.CentralButton.InvokePress(); }; }
	}

	#region States
	/// <summary>
	/// The gallery keeps no state to save or restore.
	/// </summary>
	public void SaveState(GameSession session) { }
	public void LoadState(GameSession session) { }
	#endregion
}
