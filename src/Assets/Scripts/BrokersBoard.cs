/*
 * Shows the broker screen, where money builds up over time at a per-level rate up to a capacity
 * and the player collects it, upgrades the broker, or taps the art for small extra payouts.
 * Pending money is not ticked into a saved balance. GetIncome recomputes it from the stored
 * amount, the time since last use and the level rate. Update refreshes it once a second and grows
 * a pile of pack sprites in step with it. Collecting and upgrading both write new values to
 * Player.RealPlayer.BrokerIncome and BrokerLastUse. Money that a coin puff has not yet delivered
 * is kept in _moneyForSave so SaveState and LoadState can carry it across a saved session.
 */
using System;
using System.Collections.Generic;
using Alpha;
using TouchScript.Gestures;
using UnityEngine;
using Action = System.Action;

public class BrokersBoard : KGUI, IBackCatcher, IGameState
{
	public struct Level
	{
		public int Income;
		public int Capacity;
		public int Upgrade;
	}

	/// <summary>
	/// Zero-based; the screen shows _level + 1.
	/// </summary>
	private int _level = Player.RealPlayer.BrokerLevel;
	private Level _levelData;
	/// <summary>
	/// One entry per level, each with its per-second income, the amount of money it can hold, and
	/// the upgrade cost.
	/// </summary>
	private static readonly Level[] Levels = new[]
	{
		new Level {Income = 25, Capacity = 500000, Upgrade = 2000000},
		new Level {Income = 35, Capacity = 700000, Upgrade = 3000000},
		new Level {Income = 50, Capacity = 800000, Upgrade = 4000000},
		new Level {Income = 60, Capacity = 900000, Upgrade = 5000000},
		new Level {Income = 70, Capacity = 1000000, Upgrade = 6000000},
		new Level {Income = 80, Capacity = 1300000, Upgrade = 7000000},
		new Level {Income = 100, Capacity = 1500000, Upgrade = 9000000},
		new Level {Income = 125, Capacity = 1700000, Upgrade = 10000000},
		new Level {Income = 150, Capacity = 1900000, Upgrade = 11000000},
		new Level {Income = 200, Capacity = 2000000, Upgrade = 15000000}
	};

	/// <summary>
	/// Number of pack sprites that make a full pile.
	/// </summary>
	private const int PACKS = 27; // # filling moneys
	private int _packs
	{
		get
		{
			// Pile height in proportion to the money held. Example: 250,000 out of a 500,000
			// capacity gives 27 * 250,000 / 500,000 = 13 packs. Integer division rounds down, and
			// the result is never less than 1.
			var n = PACKS * _income / _levelData.Capacity;
			return n < 1 ? 1 : n;
		}
	}

	public static Level GetLevel(int level)
	{
		Level levelData;

		// Levels beyond the table extend the last entry linearly. Example: level 12 is 3 past the
		// table, giving income 200 + 150 = 350, capacity 2,000,000 + 600,000 = 2,600,000 and
		// upgrade 15,000,000 + 15,000,000 = 30,000,000.
		if (level < Levels.Length)
		{
			levelData = Levels[level];
		}
		else
		{
			levelData = Levels[Levels.Length - 1];
			levelData.Income += 50 * (level + 1 - Levels.Length);
			levelData.Capacity += 200000 * (level + 1 - Levels.Length);
			levelData.Upgrade += 5000000 * (level + 1 - Levels.Length);
		}

		return levelData;
	}

	public static bool IsFull
	{
		get
		{
			var levelData = GetLevel(Player.RealPlayer.BrokerLevel);
			// Seconds still needed to fill from the stored income, rounded down by integer
			// division. The pile is full once that much time has passed since the last use.
			var seconds = (levelData.Capacity - Player.RealPlayer.BrokerIncome) / levelData.Income;
			return Player.RealPlayer.BrokerLastUse.AddSeconds(seconds) <= Player.RealPlayer.SafeUtcNow;
		}
	}

	// to anim, sprite, text, button, meh..
	private KText _title;
	private KSprite _statsBack;
	private KSprite _circle;
	private KText _levelLabel;
	private KText _stats;
	private KSprite _art;
	private KSpriteButton _collectButton;
	private KSprite _collectSprite;
	private KSprite _collectIcon;
	private KText _collectValue;
	private KSpriteButton _upgradeButton;
	private KSlicedSprite _pileBack;
	private List<KSprite> _moneyPile;
	private KSprite[] _fallingBanknotes;

	// money data
	private int _income;
	private int _taps;
	/// <summary>
	/// Number of taps on the art that earns a gift; a new random value is drawn after each gift.
	/// </summary>
	private int _tapTarget;

	public override void Load()
	{
		// Level data must be set before GetIncome and the _packs count are used below.
		_levelData = GetLevel(_level);
		_income = GetIncome();
		_tapTarget = Help.Random.Next(GameConst.MIN_CLICK_VALUE, GameConst.MAX_CLICK_VALUE);

		GameSession.Current.State = GameSession.States.BrokersBoard;
		Gameplay.Instance.RootControl = this;
		transform.position = Help.Translate(Help.ScreenCenter, 0f, 0f, -1f);

		// TITLE
		_title = new GameObject("Title").AddComponent<KText>();
		_title.transform.parent = transform;
		_title.transform.localPosition = new Vector3(0f, 400f, -2f);
		_title.FontPath = "Fonts/OfficinaSerifC-Bold";
		_title.FontSize = 34;
		_title.Text = LangLibrary.GetText("Broker.Title");
		_title.Color = Palette.AlmostBlack;
		_title.Load();

		// BORDER ТЕКСТОМ
		_statsBack = new GameObject("TitleBack").AddComponent<KSprite>();
		_statsBack.transform.parent = transform;
		_statsBack.transform.localPosition = new Vector3(0f, 300f, -2f);
		_statsBack.Load("Atlases/Gameplay/Gameplay", "AudienceHeader");
		
		// LEVEL BACK
		_circle = new GameObject("LevelBack").AddComponent<KSprite>();
		_circle.transform.parent = _statsBack.transform;
		_circle.transform.localPosition = new Vector3(-220f, 0f, -0.1f);
		_circle.Load("Atlases/Gameplay/Gameplay", "BrokerLevelBack");

		// LEVEL
		_levelLabel = new GameObject("Level").AddComponent<KText>();
		_levelLabel.transform.parent = _circle.transform;
		_levelLabel.transform.localPosition = new Vector3(0f, 4f, -1f);
		_levelLabel.FontPath = "Fonts/RALXB";
		_levelLabel.FontSize = 40;
		_levelLabel.Text = (_level + 1).ToString();
		_levelLabel.Color = Color.white;
		_levelLabel.Load();

		// STATS
		_stats = new GameObject("Stats").AddComponent<KText>();
		_stats.transform.parent = _statsBack.transform;
		_stats.transform.localPosition = new Vector3(-160f, 2f, -2f);
		_stats.FontPath = "Fonts/OfficinaSerifC-Bold";
		_stats.FontSize = 34;
		_stats.Text = string.Format(LangLibrary.GetText("Broker.Stats"), _levelData.Income,
			Help.FormatMoney(_levelData.Capacity));
		_stats.Color = Palette.AlmostBlack;
		_stats.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
		_stats.Load();

		// ART
		_art = new GameObject("Art").AddComponent<KSprite>();
		_art.transform.parent = transform;
		_art.transform.localPosition = new Vector3(50f, 30f, 0f);
		_art.Load("Atlases/Gameplay/Gameplay", "BrokerArt");

		// TAPPING
		_art.gameObject.AddComponent<BoxCollider2D>();
		var tap = _art.gameObject.AddComponent<TapGesture>();
		// Reacts only when a tap gesture completes. Each tap restarts a squash-and-stretch
		// animation from unit scale and sends a puff of coins toward the money counter. The puff's
		// callback adds the level's Income to the session money and to the player's lifetime
		// total.
		tap.StateChanged += (sender, e) =>
		{
			if (tap.State != Gesture.GestureState.Ended) return;

			SoundManager.Instance.PlaySfx("Audio/SFX/click_shop");
			
			_art.StopAllActions();
			_art.transform.localScale = new Vector3(1f, 1f, 1f);
			_art.RunAction(new ActionSequence(
				new ActionEaseExponentialOut(new ActionScaleTo(new Vector3(1.05f, 0.95f), 0.2f)),
				new ActionEaseExponentialIn(new ActionScaleTo(new Vector3(0.95f, 1.05f), 0.2f)),
				new ActionEaseElasticOut(new ActionScaleTo(new Vector3(1f, 1f), 0.2f))
			));

			var callBack = new Action(() =>
			{
				GameSession.Current.Money += _levelData.Income;
				Player.RealPlayer.TotalMoneyIncome += _levelData.Income;
			});
			MoneyPuff.Show(MoneyPuff.Types.Coins, Help.Random.Next(3, 6),
				SceneController.Instance.camera.ScreenToWorldPoint(tap.ScreenPosition), 
				Gameplay.Instance.MoneyPosition, 0f, callBack);

			_taps++;

			// After the random tap target is reached, the counter resets, a new target is drawn,
			// and a BrokerPresent is spawned.
			if (_taps < _tapTarget) return;
			_taps = 0;
			_tapTarget = Help.Random.Next(GameConst.MIN_CLICK_VALUE, GameConst.MAX_CLICK_VALUE);

			new GameObject("Gift").AddComponent<BrokerPresent>();
		};

		// UPGRADE BUTTON
		_upgradeButton = new GameObject("UpgradeButton").AddComponent<KSpriteButton>();
		_upgradeButton.transform.parent = transform;
		_upgradeButton.transform.localPosition = new Vector3(-235f, -250f, 0f);
		_upgradeButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		_upgradeButton.NormalSpritePath = "BrokerUpdateIcon";
		_upgradeButton.Load();
		_upgradeButton.OnPressed += OnUpgrade;

		// COLLECT BUTTON
		_collectButton = new GameObject("CollectButton").AddComponent<KSpriteButton>();
		_collectButton.transform.parent = transform;
		_collectButton.transform.localPosition = new Vector3(30f, -250f, 0f);
		_collectButton.CollectionPath = "Atlases/Gameplay/Gameplay";
		_collectButton.NormalSpritePath = "GreenButton";
		_collectButton.Text = LangLibrary.GetText("Broker.Collect");
		_collectButton.FontPath = "Fonts/OfficinaSerifC-Bold";
		_collectButton.FontSize = 45;
		_collectButton.TextOffsetY = 4f;
		_collectButton.TextColor = Palette.AlmostBlack;
		_collectButton.Load();
		_collectButton.OnPressed += OnCollect;

		// COLLECT ANIMATION (education)
		_collectSprite = new GameObject("CollectBack").AddComponent<KSprite>();
		_collectSprite.transform.parent = _collectButton.transform;
		_collectSprite.Load("Atlases/Gameplay/Gameplay", "BrokerCollect");
		// Places the collect bubble just above the collect button, so their edges touch.
		_collectSprite.transform.localPosition = new Vector3(0f,
			(_collectButton.Size.y + _collectSprite.Size.y) * 0.5f, -0.1f);

		_collectIcon = new GameObject("CollectIcon").AddComponent<KSprite>();
		_collectIcon.transform.parent = _collectSprite.transform;
		_collectIcon.transform.localScale = new Vector3(0.78f, 0.78f, 0.78f);
		_collectIcon.Load("Atlases/Gameplay/Gameplay", "MoneyIcon");

		_collectValue = new GameObject("CollectValue").AddComponent<KText>();
		_collectValue.transform.parent = _collectSprite.transform;
		_collectValue.FontPath = "Fonts/RALXB";
		_collectValue.FontSize = 30;
		_collectValue.Text = Help.FormatMoney(_income);
		_collectValue.Color = Palette.Darkness;
		_collectValue.Load();

		// LOAD COLLECT POSITIONS
		SetCollectPositions();

		// PILE ON GROUND
		_pileBack = new GameObject("BarBack").AddComponent<KSlicedSprite>();
		_pileBack.transform.parent = transform;
		_pileBack.transform.localPosition = new Vector3(-235f, -157f, 0f);
		_pileBack.Load("Atlases/Gameplay/Gameplay", "BrokerBarBack");
		_pileBack.Anchor = tk2dBaseSprite.Anchor.LowerCenter;
		// Border fractions for the sliced bar background, so it stretches to 51 by 329 without
		// distorting its ends.
		_pileBack.SetBorder(0.5f, 0.1f, 0.5f, 0.9f);
		_pileBack.Size = new Vector2(51f, 329f);

		// LOAD PILE MONEY
		_moneyPile = new List<KSprite>();
		int packs = _packs;
		if (packs == 0)
			packs = 1;
		for (int i = 0; i < packs; i++)
		{
			AddPack();
		}

		// A pile that is already full at load time gets the "full" marker at once.
		if (packs == PACKS)
		{
			LoadMax();
		}

		// ANIMATE PILE MONEY
		_fallingBanknotes = new KSprite[6];
		for (int i = 0; i < _fallingBanknotes.Length; i++)
		{
			var sprite = new GameObject("bn" + i).AddComponent<KSprite>();
			sprite.transform.parent = _pileBack.transform;
			var pos = _moneyPile[_moneyPile.Count - 1].transform.localPosition;
			pos.y += 70 * (i + 1);
			pos.z = -0.41f;
			sprite.transform.localPosition = pos;
			sprite.Load("Atlases/Gameplay/Gameplay", "BrokerBarMoney");
			_fallingBanknotes[i] = sprite;
			if (_max != null)
			{
				sprite.gameObject.SetActive(false);
			}
		}

		Gameplay.Instance.CentralButton.SetType(CentralButton.Types.Audience);
		// Registers for the back button; OnDestroy removes the registration.
		BackButtonHelper.Instance.Add(this);

		// Base Load runs only after every child exists, just before the entry animation starts.
		base.Load();

		AnimateIn();
	}

	private int GetIncome()
	{
		// Pending money is the stored amount plus elapsed whole seconds times the level income. It
		// is computed in long and clamped to the range 0 to Capacity before it is narrowed to int.
		var seconds = (int) (Player.RealPlayer.SafeUtcNow - Player.RealPlayer.BrokerLastUse).TotalSeconds;
		var money = Player.RealPlayer.BrokerIncome + (long) seconds * _levelData.Income;
		if (money > _levelData.Capacity)
			money = _levelData.Capacity;
		if (money < 0)
			money = 0;

		return (int) money;
	}

	private void AddPack()
	{
		var n = _moneyPile.Count;

		var sprite = new GameObject("pack" + n).AddComponent<KSprite>();
		sprite.transform.parent = _pileBack.transform;
		// Packs stack upward 12 units apart with a small random sideways jitter. Each new pack
		// gets a slightly more negative z, so later packs are drawn in front.
		sprite.transform.localPosition = new Vector3(Help.Random.Next(-2, 2), 12F * n - 2, -0.01f * (n + 1));
		sprite.Load("Atlases/Gameplay/Gameplay", "BrokerBarMoney");
		_moneyPile.Add(sprite);
	}

	/// <summary>
	/// Centres the icon-plus-value pair over the bubble; call it again whenever the value text
	/// changes width.
	/// </summary>
	private void SetCollectPositions()
	{
		_collectIcon.transform.localPosition = new Vector3(_collectValue.Size.x * -0.5f - 5f, 5f, -0.1f);
		_collectValue.transform.localPosition = new Vector3(_collectIcon.Size.x * 0.5f + 5f, 8f, -4f);
	}

	private float tick;

	private void Update() // update of income
	{
		// falling banknotes
		for (int i = 0; i < _fallingBanknotes.Length; i++)
		{
			// Banknotes fall at 70 units per second. One that reaches the top pack jumps up by 6 *
			// 70 = 420, to the back of the queue, so the stream never ends.
			_fallingBanknotes[i].transform.Translate(0f, -70f * Time.deltaTime, 0f);
			if (_fallingBanknotes[i].transform.localPosition.y <
			    _moneyPile[_moneyPile.Count - 1].transform.localPosition.y + 3f)
			{
				_fallingBanknotes[i].transform.Translate(0, _fallingBanknotes.Length * 70, 0);
			}

			var y = _fallingBanknotes[i].transform.localPosition.y;
			// Fades each note in as it enters the pile area: fully clear at y ≥ 345, fully opaque
			// at y ≤ 315, linear between. For example, y = 330 gives 0.5.
			var alpha = y >= 345 ? 0 : y <= 315 ? 1 : 1 - (y - 315) / (345 - 315);
			_fallingBanknotes[i].Color = new Color(1f, 1f, 1f, alpha);
		}

		// update income
		tick += Time.deltaTime;
		// Income is recomputed at most once per second. The loop drops whole seconds so a long
		// frame does not cause repeated updates.
		if (tick < 1f) return;
		while (tick > 1f)
			tick -= 1f;

		_income = GetIncome();
		_collectValue.Text = Help.FormatMoney(_income);
		_collectValue.Label.Update();
		SetCollectPositions();

		int packs = _packs;
		// The pile only grows here; it shrinks only on collect or upgrade.
		while (_moneyPile.Count < packs)
			AddPack();

		// The full marker is added only once, when the pile first reaches all 27 packs, and the
		// falling notes stop.
		if (_max == null && packs == PACKS)
		{
			LoadMax();

			// disable falling banknotes
			for (int i = 0; i < _fallingBanknotes.Length; i++)
				_fallingBanknotes[i].gameObject.SetActive(false);
		}
	}

	private void OnCollect(object sender, EventArgs e)
	{
		// Nothing happens when there is nothing to collect.
		if (_income == 0) return;

		// Held until the coin-puff callback credits it, so SaveState can store money that has not
		// arrived yet.
		_moneyForSave = _income;

		_income = 0;
		// Restarts accumulation from zero at the current time.
		Player.RealPlayer.BrokerLastUse = Player.RealPlayer.SafeUtcNow;
		Player.RealPlayer.BrokerIncome = 0;
		_collectValue.Text = "0";
		_collectValue.Label.Update();
		SetCollectPositions();

		const float step = 0.01f;

		var callBack = new Action(() => {
			GameSession.Current.Money += _moneyForSave;
			Player.RealPlayer.TotalMoneyIncome += _moneyForSave;
			_moneyForSave = 0;
		});
		MoneyPuff.Show(MoneyPuff.Types.Coins, 3, 
			Help.Translate(_moneyPile[_moneyPile.Count - 1].transform.position, 0f, 0f, -7f),
			Gameplay.Instance.MoneyPosition, 0f, callBack);

		SoundManager.Instance.PlaySfx("Audio/SFX/ui_buy");

		bool inc = true;
		// Removes every pack except the bottom one at index 0. Every other pack removed sends an
		// extra puff with no callback, and the delay scales with the packs still left, which
		// staggers the effect.
		while (_moneyPile.Count > 1)
		{
			if (inc)
			{
				MoneyPuff.Show(MoneyPuff.Types.Coins, 3,
					Help.Translate(_moneyPile[1].transform.position, 0f, 0f, -7f),
					Gameplay.Instance.MoneyPosition, _moneyPile.Count * step);
			}

			inc = !inc;
			Destroy(_moneyPile[1].gameObject);
			_moneyPile.RemoveAt(1);
		}

		TryDestroyMax();
	}

	private void OnUpgrade(object sender, EventArgs e)
	{
		SceneController.Instance.DialogsPool.ShowDialog(Dialogs.BrokersBoardUpgrade(_levelData, GetLevel(_level + 1),
			res =>
			{
				if (res != DialogResult.Ok) return;

				// Income is computed at the old rate before the level changes. It is then stored
				// as BrokerIncome with a fresh timestamp, so money already earned is not revalued
				// at the new rate.
				int income = GetIncome();

				_level++;
				_levelData = GetLevel(_level);
				_levelLabel.Text = (_level + 1).ToString();
				_stats.Text = string.Format(LangLibrary.GetText("Broker.Stats"), _levelData.Income,
					Help.FormatMoney(_levelData.Capacity));

				Player.RealPlayer.BrokerLevel = _level;
				Player.RealPlayer.BrokerIncome = income;
				Player.RealPlayer.BrokerLastUse = Player.RealPlayer.SafeUtcNow;

				int packs = _packs;
				// A higher capacity can mean fewer packs for the same money, so the full marker is
				// removed and the extra top packs are trimmed.
				if (packs < _moneyPile.Count)
				{
					TryDestroyMax();

					while (packs < _moneyPile.Count)
					{
						Destroy(_moneyPile[_moneyPile.Count - 1].gameObject);
						_moneyPile.RemoveAt(_moneyPile.Count - 1);
					}
				}
			}));
	}

	// Заполненный баланс
	private KSprite _max;

	private void LoadMax()
	{
		_max = new GameObject("MaxBack").AddComponent<KSprite>();
		_max.transform.parent = _pileBack.transform;
		_max.transform.localPosition = _moneyPile[_moneyPile.Count - 1].transform.localPosition +
		                               new Vector3(0f, 5f, -0.1f);
		_max.Load("Atlases/Gameplay/Gameplay", "BrokerFull");
		Animations.HorizontalFlipIn(_max);
	}

	private void TryDestroyMax()
	{
		if (_max == null) return;

		// Falling notes come back as soon as the pile is no longer full. _max is cleared only
		// after its flip-out animation ends.
		for (int i = 0; i < _fallingBanknotes.Length; i++)
			_fallingBanknotes[i].gameObject.SetActive(true);

		Action callBack = () =>
		{
			Destroy(_max.gameObject);
			_max = null;
		};
		
		Animations.HorizontalFlipOut(_max, 0, callBack);
	}


	// Dialog & State
	private int _moneyForSave;

	public void SaveState(GameSession session)
	{
		session.AddValue("BrokerMoney", _moneyForSave);
	}

	public void LoadState(GameSession session)
	{
		// Credits any collected money that was still in flight when the state was saved, then
		// rebuilds the screen.
		var money = (int) session.StateValues["BrokerMoney"].Value;
		session.Money += money;
		Player.RealPlayer.TotalMoneyIncome += money;
		Load();
	}

	// ANIMATE IN & OUT
	private void AnimateIn()
	{
		// Input to this control stays locked until the last entry animation, the upgrade button at
		// a 0.9 s delay, finishes; that same callback turns touch back on.
		IsLocked = true;

		_statsBack.Color = Palette.WhiteTransparent;
		_statsBack.RunAction(new ActionColorTo(Color.white, 0.5f));
		_art.Color = Palette.WhiteTransparent;
		_art.RunAction(new ActionColorTo(Color.white, 0.5f));

		Animations.HorizontalFlipIn(_title);
		Animations.HorizontalFlipIn(_circle, 0.3f);
		Animations.HorizontalFlipIn(_stats, 0.5f);
		Animations.VerticalFlipIn(_pileBack, 0.5f);

		_collectSprite.transform.localScale = new Vector3(0f, 0f, 0f);
		Animations.HorizontalFlipIn(_collectButton, 0.7f, () => { Animations.HorizontalFlipIn(_collectSprite); });

		Animations.HorizontalFlipIn(_upgradeButton, 0.9f, () =>
		{
			SceneController.Instance.TouchEnabled = true;
			IsLocked = false;
		});

		// The tutorial flag is cleared only in the second step's callback.
		if (Alpha.Player.RealPlayer.BrokersBoardTutorial)
		{
			TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.BrokersBoard"),
				LangLibrary.GetTutorial("mm_tutorial_27"));
			TutorialControl.Instance.AddStep(LangLibrary.GetText("Tutorial.BrokersUpgrade"),
				LangLibrary.GetTutorial("mm_tutorial_31"),
				() =>
				{ 
					Player.RealPlayer.BrokersBoardTutorial = false;
				});

		}
		
		SoundManager.Instance.PlaySfx("Audio/SFX/ui_money_increase");
	}

	/// <summary>
	/// Plays the entry animation roughly in reverse order. When the title finishes, it runs the
	/// caller's callback, clears RootControl only if it still points here, and destroys the
	/// control.
	/// </summary>
	private void AnimateOut(Action callBack = null)
	{
		IsLocked = true;

		Animations.HorizontalFlipOut(_upgradeButton, 0f);
		Animations.HorizontalFlipOut(_collectSprite, 0.2f, () =>
		{
			Animations.HorizontalFlipOut(_collectButton, 0f);
		});
		Animations.VerticalFlipOut(_pileBack, 0.4f);
		Animations.HorizontalFlipOut(_stats, 0.4f);
		Animations.HorizontalFlipOut(_circle, 0.6f);
		_art.RunAction(new ActionSequence(
			new ActionDelay(0.6f),
			new ActionColorTo(Palette.WhiteTransparent, 0.5f)));
		_statsBack.RunAction(new ActionSequence(
			new ActionDelay(0.7f),
			new ActionColorTo(Palette.WhiteTransparent, 0.5f)));

		Animations.HorizontalFlipOut(_title, 0.8f, () =>
		{
			if (callBack != null)
				callBack();

			if (Gameplay.Instance.RootControl == this)
				Gameplay.Instance.RootControl = null;

			Destroy(gameObject);
		});
	}

	public override void Close(Action callBack)
	{
		AnimateOut(callBack);
	}

	/// <summary>
	/// Back acts as a press of the central button.
	/// </summary>
	public Action OnBackButtonPressed
	{
		get { return () => Gameplay.Instance.CentralButton.InvokePress();}
	}
	
	protected override void OnDestroy()
	{
		BackButtonHelper.Instance.Free(this);
		base.OnDestroy();
	}
}
