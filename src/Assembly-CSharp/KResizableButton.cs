/*
 * Sprite button drawn with a tk2d sliced sprite whose width is fitted to its label plus its left
 * and right borders, and which is scaled while pressed. The Border properties cast _sprite to the
 * sliced type, so they depend on LoadSprite having created it. Color loads the button on demand
 * and passes only its alpha to the label.
 */
using UnityEngine;

[AddComponentMenu("K HUD/KResizableButton")]
public class KResizableButton : KSpriteButton
{
	public float Width;

	public float Height;

	public float BorderBottom
	{
		get
		{
			return (_sprite as tk2dSlicedSprite).borderBottom;
		}
		set
		{
			(_sprite as tk2dSlicedSprite).borderBottom = value;
		}
	}

	public float BorderTop
	{
		get
		{
			return (_sprite as tk2dSlicedSprite).borderTop;
		}
		set
		{
			(_sprite as tk2dSlicedSprite).borderTop = value;
		}
	}

	public float BorderLeft
	{
		get
		{
			return (_sprite as tk2dSlicedSprite).borderLeft;
		}
		set
		{
			(_sprite as tk2dSlicedSprite).borderLeft = value;
		}
	}

	public float BorderRight
	{
		get
		{
			return (_sprite as tk2dSlicedSprite).borderRight;
		}
		set
		{
			(_sprite as tk2dSlicedSprite).borderRight = value;
		}
	}

	protected override void LoadSprite()
	{
		_data = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		// A sliced sprite is added here so the Border properties and the dimensions can use it.
		_sprite = base.gameObject.AddComponent<tk2dSlicedSprite>();
		_sprite.SetSprite(_data, NormalSpritePath);
		_sprite.SortingOrder = SortingOrder;
		(_sprite as tk2dSlicedSprite).anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		// Label must already exist here, because UpdateSize reads Label.Size.
		UpdateSize();
	}

	public Vector3 Size
	{
		get
		{
			return new Vector3(Width, Height, 0f);
		}
	}

	private void UpdateSize()
	{
		Height = _sprite.GetBounds().size.y * Alpha.SceneController.Instance.PixelsPerMeter;
		// For example, Label.Size.x 2, borders 0.1 and 0.1, bounds width 1 and PixelsPerMeter 100
		// give (2 + 0.2 × 1) × 100 = 220.
		Width = (Label.Size.x + (BorderLeft + BorderRight) * _sprite.GetBounds().size.x) * Alpha.SceneController.Instance.PixelsPerMeter;
		(_sprite as tk2dSlicedSprite).dimensions = new Vector2(Width, Height);
	}

	protected override void OnPress()
	{
		base.OnPress();
		// OnUnpress later resets the scale to exactly 1 on every axis, replacing any scale set
		// elsewhere.
		base.gameObject.transform.localScale = new Vector3(ScaleFactor, ScaleFactor, ScaleFactor);
	}

	protected override void OnUnpress()
	{
		base.OnUnpress();
		base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	public override Color Color
	{
		get
		{
			if (!_isLoaded)
			{
				Load();
			}
			return _sprite.color;
		}
		set
		{
			if (!_isLoaded)
			{
				Load();
			}
			_sprite.color = value;
			if (Label != null)
			{
				Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, value.a);
			}
		}
	}
}
