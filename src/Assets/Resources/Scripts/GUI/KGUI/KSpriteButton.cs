/*
 * Makes a button from a collection sprite whose color and image follow its state. Setting State
 * picks the pressed, disabled or normal color, and it swaps to an "Inactive" variant of the sprite
 * when the collection has one. Load builds the sprite through the overridable LoadSprite, runs the
 * base Load, then applies NormalColor. Reading or writing Color before loading calls Load first,
 * and writing it also copies its alpha onto the label.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

[AddComponentMenu ("K HUD/KSpriteButton")]
public class KSpriteButton :  KButton
{
	private const float COLOR_SHIFT = 0.1f;
	
	public string NormalSpritePath = string.Empty;
	public string CollectionPath = string.Empty;
	protected tk2dSpriteCollectionData _data;
	protected tk2dBaseSprite _sprite;

	private Color _normalColor = Color.white;
	public Color DisabledColor = Color.white;
	/// <summary>
	/// Null means the pressed color is worked out from NormalColor on the next read. Setting
	/// NormalColor clears it again.
	/// </summary>
	private Color? _pressedColor;

	public override int SortingOrder { 
		get { return base.SortingOrder; } 
		set
		{ 
			base.SortingOrder = value;
			if (_sprite != null)
				_sprite.SortingOrder = value;
			if (Label != null)
				Label.SortingOrder = value;
		}
	}
	
	public override int Layer {
		get { return base.Layer; }
		set {
			base.Layer = value;
			if (_sprite != null)
				_sprite.gameObject.layer = value;
			if (Label != null)
				Label.gameObject.layer = value;
		}
	}
	
	public Color NormalColor
	{
		get { return _normalColor; }
		set { _normalColor = value; _pressedColor = null; }
	}
	
	public Color PressedColor
	{
		get
		{
			if (!_pressedColor.HasValue)
			{
				// Each channel is lightened by 0.1, or darkened by 0.1 when lightening would pass
				// 1. For example, normal (0.95, 0.5, 0.2) gives (0.85, 0.6, 0.3), and alpha is
				// kept.
				_pressedColor = new Color 
					(
					 _normalColor.r + COLOR_SHIFT > 1 ? _normalColor.r - COLOR_SHIFT : _normalColor.r + COLOR_SHIFT,
					 _normalColor.g + COLOR_SHIFT > 1 ? _normalColor.g - COLOR_SHIFT : _normalColor.g + COLOR_SHIFT,
					 _normalColor.b + COLOR_SHIFT > 1 ? _normalColor.b - COLOR_SHIFT : _normalColor.b + COLOR_SHIFT,
					 _normalColor.a);
			}
			
			return _pressedColor.Value;
		}
		
		set { _pressedColor = value; }
	}
	
	public override States State 
	{
		get { return _state; }
		set 
		{
			_state = value;
			Color = _state == States.Pressed ? PressedColor : _state == States.Disabled ? DisabledColor : NormalColor;
			// _data is set by LoadSprite. The Color assignment above loads the button first if it
			// has not been loaded.
			_sprite.SetSprite (_data, _state == States.Disabled ? DisabledSpritePath : NormalSpritePath);
		}
	}

	public string DisabledSpritePath
	{
		get 
		{ 
			string path = NormalSpritePath + "Inactive";
			// An id of 0 is taken to mean no such sprite exists, so the normal sprite is kept.
			return (_data.GetSpriteIdByName (path) == 0) ? NormalSpritePath : path; 
		}
	}

	public override Vector2 Size 
	{ 
		get { return _sprite.GetBounds ().size; }
		set { throw new System.NotImplementedException ("You can not set a KSpriteButton size"); }
	}

	public void SetInternalScale (float scale)
	{
		_sprite.scale = new Vector3 (scale, scale, scale);
	}

	public void SetInternalScale (float x, float y, float z)
	{
		_sprite.scale = new Vector3 (x, y, z);
	}
	
	public override void Load ()
	{
		LoadSprite ();

		base.Load ();

		// NormalColor is applied only after LoadSprite has created the sprite that the Color
		// setter writes to.
		Color = NormalColor;
	}

	protected virtual void LoadSprite ()
	{
		_data = Resources.Load (CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData; 
		_sprite = gameObject.AddComponent<tk2dSprite>();
		_sprite.SetSprite (_data, NormalSpritePath);
		_sprite.SortingOrder = SortingOrder;
	}

	public override Color Color {
		get {
			if (!_isLoaded)
				Load ();
			
			return _sprite.color;
		}
		set {
			
			if (!_isLoaded)
				Load ();
			
			_sprite.color = value;
			
			if (Label != null)
				Label.Color = new Color (Label.Color.r, Label.Color.g, Label.Color.b, value.a);
		}
	}
}
