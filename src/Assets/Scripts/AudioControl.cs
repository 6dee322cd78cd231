/*
 * Builds a pair of toggle buttons that mute or unmute sound effects and music through
 * SoundManager. Create makes the GameObject and stores the sprite collection and spacing before
 * calling Load, because Load reads both. Load places the two SettingsButtons side by side, shows
 * each as checked when its channel is already muted, and sizes the control so the labels below the
 * buttons fit. The SortingOrder and Layer setters pass their value on to both buttons.
 */
using UnityEngine;

public class AudioControl : KGUI
{
	private string _collectionPath;
	//Sounds & Music buttons
	private SettingsButton _sfxButton;
	private SettingsButton _musicButton;
	/// <summary>
	/// Horizontal distance between the two button centres; any negative value makes Load pick a
	/// default.
	/// </summary>
	public float Space = -1f;

	public AudioControl(){}

	public static AudioControl Create(string spritesCollection, float space = -1f)
	{
		var audioControl = new GameObject("AudioControl").AddComponent<AudioControl>();
		audioControl._collectionPath = spritesCollection;
		audioControl.Space = space;
		audioControl.Load();
		return audioControl;
	}

	public override void Load()
	{
		base.Load();
		
		// The default spacing is 60% of the screen-centre x, so each button sits 30% of that away
		// from the middle.
		if (Space < 0)
		{
			Space = Help.ScreenCenter.x * 0.6f;
		}
		
		const int offset = 80;
		
		// Enable/Disable sounds
		_sfxButton = new GameObject("SFX").AddComponent<SettingsButton>();
		_sfxButton.transform.parent = transform;
		_sfxButton.transform.localPosition = new Vector3(-Space * 0.5f, 0f, 0f);
		_sfxButton.CollectionPath = _collectionPath;
		_sfxButton.CheckedSprite = "SfxOff";
		_sfxButton.UncheckedSprite = "SfxOn";
		_sfxButton.NormalColor = Color.white;
		_sfxButton.PressedColor = Color.white;
        _sfxButton.FontPath = "Fonts/OfficinaSerifC-Bold";
		_sfxButton.FontSize = 30;
		_sfxButton.Text = LangLibrary.GetText("Settings.SFX");
		_sfxButton.Load();
		// Labels are moved 80 units under their buttons; the same offset is used again in the
		// height calculation at the end.
		_sfxButton.Label.transform.Translate(0f, -offset, 0f);

		// The checked state is the muted state, so the "Off" sprite shows while muted. Each press
		// flips the SoundManager flag.
		_sfxButton.OnPressed += (sender, e) => { SoundManager.Instance.MuteSfx = !SoundManager.Instance.MuteSfx; };
		
		// Match the button to the mute state that is already stored.
		if (SoundManager.Instance.MuteSfx)
		{
			_sfxButton.State = SettingsButton.SettingsButtonStates.Checked;
		}
		
		
		// Enable/Disable music
		_musicButton = new GameObject("Music").AddComponent<SettingsButton>();
		_musicButton.transform.parent = transform;
		_musicButton.transform.localPosition = new Vector3(Space * 0.5f, 0f, 0f);
		_musicButton.CollectionPath = _collectionPath;
		_musicButton.CheckedSprite = "BgmOff";
		_musicButton.UncheckedSprite = "BgmOn";
		_musicButton.NormalColor = Color.white;
		_musicButton.PressedColor = Color.white;
        _musicButton.FontPath = "Fonts/OfficinaSerifC-Bold";
		_musicButton.FontSize = 30;
		_musicButton.Text = LangLibrary.GetText("Settings.BGM");
		_musicButton.Load();
		_musicButton.Label.transform.Translate(0f, -offset, 0f);

		_musicButton.OnPressed += (sender, e) =>
		{
			SoundManager.Instance.MuteMusic = !SoundManager.Instance.MuteMusic;
		};

		if (SoundManager.Instance.MuteMusic)
		{
			_musicButton.State = SettingsButton.SettingsButtonStates.Checked;
		}
		
		// Size's
		_size = _sfxButton.Size;
		// Height covers half the button and label plus the label offset and a 16-unit margin.
		// Example: a 100-high button and a 40-high label give 70 + 80 + 16 = 166.
		_size.y = (_sfxButton.Size.y + _sfxButton.Label.Size.y) * 0.5f + offset + 16;
		// Raise both buttons by half the extra height so the button-and-label group is centred;
		// with the numbers above that is (166 - 100) / 2 = 33.
		float labelDelta = (_size.y - _sfxButton.Size.y) * 0.5f;
		_sfxButton.transform.Translate(0f, labelDelta, 0f);
		_musicButton.transform.Translate(0f, labelDelta, 0f);
	}

	/// <summary>
	/// Re-reads both labels from LangLibrary, so shown text follows a language change.
	/// </summary>
	public void UpdateText()
	{
		_sfxButton.Text = LangLibrary.GetText("Settings.SFX");
		_musicButton.Text = LangLibrary.GetText("Settings.BGM");
	}

	public override int SortingOrder
	{
		get { return base.SortingOrder; }
		set
		{
			base.SortingOrder = value;
			// The setter is public and can run before Load has created the buttons, hence the null
			// checks.
			if (_sfxButton != null) _sfxButton.SortingOrder = value;
			if (_musicButton != null) _musicButton.SortingOrder = value;
		}
	}

	public override int Layer
	{
		get { return base.Layer; }
		set
		{
			base.Layer = value;
			if (_sfxButton != null) _sfxButton.Layer = value;
			if (_musicButton != null) _musicButton.Layer = value;
		}
	}

	public void HideText()
	{
		_sfxButton.TextVisible = false;
		_musicButton.TextVisible = false;
	}
}
