/*
 * Builds a standard dialog. A background sprite, red or normal, holds optional art, an optional
 * title on its own backing and optional body text. Subclasses call the protected Load with
 * content, and may then call LoadCloseButton, which needs Back to be loaded. The result handler is
 * subscribed to the close event, and the open sound is fetched before base.Load.
 */
using UnityEngine;

public class PopupDialog : BaseAnimationDialog
{
	public static readonly Vector2 SMALL_BUTTON_SIZE = new Vector2(250f, 100f);

	public static readonly Vector2 BUTTON_SIZE = new Vector2(324f, 106f);

	private float _height;

	private float _width;

	public KSprite Back;

	public KSprite Art;

	public KSprite TitleBack;

	public KText Title;

	public KText Text;

	public KSpriteButton CloseButton;

	private string _artAtlas = "Atlases/Dialogs/Dialogs";

	/// <summary>
	/// Height and Width each resize Back using both stored values, so setting one keeps the other's
	/// last value, initially 0.
	/// </summary>
	public float Height
	{
		get
		{
			return _height;
		}
		set
		{
			_height = value;
			if (Back != null)
			{
				Back.Size = new Vector2(_width, _height);
			}
		}
	}

	public float Width
	{
		get
		{
			return _width;
		}
		set
		{
			_width = value;
			if (Back != null)
			{
				Back.Size = new Vector2(_width, _height);
			}
		}
	}

	/// <summary>
	/// Reads Back, so it needs Load to have run.
	/// </summary>
	public override Vector2 Size
	{
		get
		{
			return Back.Size;
		}
	}

	/// <summary>
	/// Must be called before Load, because Load reads _artAtlas when building the art sprite.
	/// </summary>
	protected void SetCustomArtAtlas(string atlas)
	{
		_artAtlas = atlas;
	}

	protected void Load(string title, string text, string art, bool isRed, DialogHandler result, string openSfx = null, bool slicedBack = false)
	{
		base.gameObject.layer = LAYER;
		Back = (slicedBack ? base.gameObject.AddComponent<KSlicedSprite>() : base.gameObject.AddComponent<KSprite>());
		Back.transform.parent = base.transform;
		Back.transform.localPosition = new Vector3(0f, 0f, 0f);
		Back.Load("Atlases/Dialogs/Dialogs", isRed ? "BackRed" : "Back");
		// Each optional part is skipped for a null or empty string, leaving its field null.
		if (!string.IsNullOrEmpty(art))
		{
			Art = new GameObject("Art").AddComponent<KSprite>();
			Art.transform.parent = Back.transform;
			Art.gameObject.layer = LAYER;
			Art.transform.localPosition = new Vector3(0f, 50f, -0.1f);
			Art.Load(_artAtlas, art);
		}
		if (!string.IsNullOrEmpty(title))
		{
			TitleBack = new GameObject("TitleBack").AddComponent<KSprite>();
			TitleBack.gameObject.layer = LAYER;
			TitleBack.transform.parent = Back.transform;
			TitleBack.transform.localPosition = new Vector3(0f, 25f, -0.2f);
			TitleBack.Load("Atlases/Dialogs/Dialogs", "TitleBack");
			Title = new GameObject("Title").AddComponent<KText>();
			Title.gameObject.layer = LAYER;
			// Title is parented to TitleBack, so moving the title backing moves the title with it.
			Title.transform.parent = TitleBack.transform;
			Title.transform.localPosition = new Vector3(0f, 0f, -2f);
			Title.FontPath = "Fonts/OfficinaSerifC-Bold";
			Title.FontSize = 42;
			Title.Color = Palette.Darkness;
			Title.Text = title;
			Title.Load();
		}
		if (!string.IsNullOrEmpty(text))
		{
			Text = new GameObject("Text").AddComponent<KText>();
			Text.gameObject.layer = LAYER;
			Text.transform.parent = Back.transform;
			Text.transform.localPosition = new Vector3(0f, -120f, -2f);
			Text.FontPath = "Fonts/OfficinaSerifC-Bold";
			Text.FontSize = 32;
			// White text on the red background and dark text otherwise. Wrapping is at 90% of the
			// background width.
			Text.Color = (isRed ? Color.white : Palette.Darkness);
			Text.Text = text;
			Text.MaxWidth = Back.Size.x * 0.9f;
			Text.Load();
		}
		base.OnCloseHandler += result;
		this.openSfx = SoundManager.Instance.GetClip(openSfx);
		base.Load();
	}

	protected void LoadCloseButton(Color color)
	{
		CloseButton = new GameObject("CloseButton").AddComponent<KSpriteButton>();
		CloseButton.transform.parent = Back.transform;
		CloseButton.gameObject.layer = LAYER;
		CloseButton.CollectionPath = "Atlases/Dialogs/Dialogs";
		CloseButton.NormalSpritePath = "CloseButton";
		CloseButton.NormalColor = color;
		CloseButton.Load();
		// Set after CloseButton.Load so its Size is known. The button sits in the top-right
		// corner, inset 40 and 25. For example, a 600x400 dialog and an 80x80 button give (220,
		// 135).
		CloseButton.transform.localPosition = new Vector3((Size.x - CloseButton.Size.x) * 0.5f - 40f, (Size.y - CloseButton.Size.y) * 0.5f - 25f, -0.1f);
		CloseButton.OnPressed += delegate
		{
			OnCloseHandler(DefaultCloseAnswer);
		};
	}
}
