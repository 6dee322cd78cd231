/*
 * Progress bar that draws a clipped sprite. The clip width is the sprite's clip width captured at
 * load times Value. With a captured width of 1 and Value 0.3, the clip is 0.3 wide. Value,
 * SortingOrder and Layer can be set before Load and take effect when it runs.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("K HUD/KProgressBar")]
public class KProgressBar : KGUI
{
	public string SpritePath;

	public string CollectionPath;

	private tk2dClippedSprite _sprite;

	private float _value;

	private Rect _spriteSize;

	[HideInInspector]
	public float Value
	{
		get
		{
			return _value;
		}
		set
		{
			_value = value;
			if (_isLoaded)
			{
				UpdateBar();
			}
		}
	}

	public override int SortingOrder
	{
		get
		{
			return base.SortingOrder;
		}
		set
		{
			base.SortingOrder = value;
			if (_isLoaded)
			{
				_sprite.SortingOrder = value;
			}
		}
	}

	public override int Layer
	{
		get
		{
			return base.Layer;
		}
		set
		{
			base.Layer = value;
			if (_isLoaded)
			{
				_sprite.gameObject.layer = value;
			}
		}
	}

	private void UpdateBar()
	{
		_sprite.ClipRect = new Rect(_sprite.ClipRect.x, _sprite.ClipRect.y, _spriteSize.width * Value, _spriteSize.height);
	}

	public override void Load()
	{
		tk2dSpriteCollectionData collection = Resources.Load(CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		_sprite = base.gameObject.AddComponent<tk2dClippedSprite>();
		_sprite.SetSprite(collection, SpritePath);
		_sprite.SortingOrder = SortingOrder;
		// The unclipped rect is captured once, so later clips scale from the full width rather
		// than from the current clip.
		_spriteSize = _sprite.ClipRect;
		UpdateBar();
		base.Load();
	}

	public void Boost(float boostValue)
	{
		StartCoroutine(SoftUpdate(boostValue));
	}

	/// <summary>
	/// Steps progress by 0.1 each frame, about 11 frames, then sets the exact end value. Going from
	/// 0.2 with a boost of 0.3 ends at 0.5.
	/// </summary>
	private IEnumerator SoftUpdate(float boostValue)
	{
		float start = Value;
		float end = start + boostValue;
		for (float prgrss = 0f; prgrss <= 1f; prgrss += 0.1f)
		{
			Value = Mathf.Lerp(start, end, prgrss);
			yield return null;
		}
		Value = end;
	}

	/// <summary>
	/// Both accessors load the bar on first use, so Color works even before Load or Start.
	/// </summary>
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
		}
	}
}
