/*
 * A tinted button drawn with a sliced sprite. LoadSprite adds the sprite before the base load.
 * After that, the State, Size, Layer, SortingOrder and Color setters pass each change on to the
 * sprite, the label and the 2D collider. The pressed tint is derived from the normal color when
 * first read and is kept until NormalColor changes.
 */
using Alpha;
using UnityEngine;

[AddComponentMenu("K HUD/KSimpleButton")]
public class KSimpleButton : KButton
{
	private const float COLOR_SHIFT = 0.1f;

	public static readonly Vector2 DEFAULT_SIZE = new Vector2 (235, 75);

	private Color _normalColor = Palette.Red;

	protected KSlicedSprite _sprite;
	private Color? _pressedColor;

	public Color NormalColor
	{
		get { return _normalColor; }
		// Clearing the cache makes PressedColor derive again from the new color; a PressedColor
		// set by hand is dropped as well.
		set { _normalColor = value; _pressedColor = null; }
	}

	public Color PressedColor
	{
		get
		{
			if (!_pressedColor.HasValue)
			{
				// Each channel is raised by 0.1 and alpha is kept: normal (0.5, 0.2, 0.2, 1) gives
				// pressed (0.6, 0.3, 0.3, 1).
				_pressedColor = new Color (_normalColor.r + COLOR_SHIFT, _normalColor.g + COLOR_SHIFT, _normalColor.b + COLOR_SHIFT, _normalColor.a);
			}

			return _pressedColor.Value;
		}

		set { _pressedColor = value; }
	}

	public override int SortingOrder {
		get { return base.SortingOrder; } 
		set 
		{
			base.SortingOrder = value;
			if (_isLoaded) 
			{
				_sprite.GetComponent<Renderer>().sortingOrder = value;
			}
		}
	}

	public override int Layer {
		get { return base.Layer; } 
		set {
			base.Layer = value;
			if (_isLoaded) 
			{ 
				_sprite.gameObject.layer = value;
				Label.gameObject.layer = value;
			}
		}
	}

	public override States State 
	{
		get { return _state; }
		set 
		{
			_state = value;
			if (_state == States.Pressed)
			{
				if (_sprite != null)
					_sprite.Color = PressedColor;
			}
			else
			{
				if (_sprite != null)
					_sprite.Color = NormalColor;
			}
		}
	}

	public override Vector2 Size 
	{ 
		get { return _size; }
		set 
		{ 
			_size = value; 
			
			if (Label != null)
				Label.MaxWidth = (int)(_size.x * 0.9f);
			
			if (_sprite != null)
				_sprite.Size = _size;
			
			if (GetComponent<Collider2D>() != null)
				((BoxCollider2D)GetComponent<Collider2D>()).size = new Vector2 (_size.x, _size.y);
		}
	}

	public override void Load ()
	{
		// The sprite is created first, sized from the current Size and tinted with the normal
		// color.
		LoadSprite ();
		
		base.Load ();
		
		if (FontPath != string.Empty) 
		{
			Label.MaxWidth = (int)(_size.x * 0.9f);
		}

		// The self-assignment runs the setter again after loading, so the stored order reaches the
		// sprite renderer.
		SortingOrder = SortingOrder;
	}

	protected virtual void LoadSprite ()
	{
		_sprite = gameObject.AddComponent<KSlicedSprite>();
		_sprite.Load ("Atlases/Gameplay/Gameplay", "Rect");
		_sprite.Size = Size;
		_sprite.Color = _normalColor;
	}

	public override Color Color {
		get { 
			// Reading Color forces a load first, so the sprite exists before it is read.
			if (!_isLoaded)
				Load ();
			
			return _sprite.Color; 
		}
		set {
			
			if (!_isLoaded)
				Load ();
			
			if (_sprite != null)
				_sprite.Color = value;
			
			if (Label != null)
				Label.Color = new Color (Label.Color.r, Label.Color.g, Label.Color.b, value.a);
		}
	}
}
