/*
 * Makes a button from a sliced sprite, so it can be stretched to any Size rather than scaled. The
 * stored size is applied to the sprite's dimensions when it loads, and applied again, together
 * with the collider, each time Size is set after that.
 */
using UnityEngine;

[AddComponentMenu ("K HUD/KResizableButton")]
public class KSlicedButton :  KSpriteButton 
{
	public void SetBorder (float left, float bottom, float right, float top)
	{
		(_sprite as tk2dSlicedSprite).SetBorder (left, bottom, right, top);
	}

	protected override void LoadSprite ()
	{
		_data = Resources.Load (CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData; 
		_sprite = gameObject.AddComponent<tk2dSlicedSprite>();
		_sprite.SetSprite (_data, NormalSpritePath);
		_sprite.SortingOrder = SortingOrder;
		(_sprite as tk2dSlicedSprite).anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		(_sprite as tk2dSlicedSprite).dimensions = _size;
	}

	public override Vector2 Size 
	{ 
		get { return _size; }
		set 
		{ 
			// Before loading, the value is only stored so that LoadSprite can apply it. After
			// loading, setting it also resizes the sprite and the collider.
			_size = value; 
			if (_sprite != null)
			{
				(_sprite as tk2dSlicedSprite).dimensions = _size;
				collider.size = _size;
			}
		}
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
