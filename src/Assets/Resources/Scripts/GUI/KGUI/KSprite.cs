/*
 * Wraps one sprite from a sprite collection as a GUI element. Load with a collection path and
 * sprite name adds the sprite component and copies the stored sorting order, layer and color onto
 * it. It can also recalculate normals and add a 2D box collider, then it calls the base Load. The
 * setters for sprite name, sorting order, layer and color store the value, and once loaded they
 * also push it to the sprite, so they work before or after loading.
 */
using System;
using UnityEngine;

[AddComponentMenu ("K HUD/KSprite")]
public class KSprite : KGUI 
{
	private string _spriteName;
	public string CollectionPath;
	public bool MakeBoxCollider;
	public bool CalculateNormals;

	private tk2dSprite _sprite;

	public string SpriteName 
	{
		get { return _spriteName; }
		set
		{
			_spriteName = value;
			if (_isLoaded && Sprite != null)
			{
				// Once loaded, the collection is loaded again and the new sprite name is shown at
				// once.
				tk2dSpriteCollectionData data = Resources.Load (CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
				Sprite.SetSprite (data, _spriteName);
			}
		}
	}

	public override int SortingOrder { 
		get { return base.SortingOrder; } 
		set
		{
			base.SortingOrder = value;
			if (_isLoaded)
			{
				Sprite.SortingOrder = value;
			}
		}
	}

	public override int Layer {
		get { return base.Layer; } 
		set {
			base.Layer = value;
			if (_isLoaded)
				Sprite.gameObject.layer = value;
		}
	}


	public virtual tk2dBaseSprite Sprite { get { return _sprite; } }

	public void SetInnerScale (float x, float y)
	{
		_sprite.scale = new Vector3 (x, y, 1);
	}

	public void ReloadSprite ()
	{
		tk2dSpriteCollectionData data = Resources.Load (CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		Sprite.SetSprite (data, SpriteName);
	}

	public override void Load ()
	{
		// A sprite cannot be built without a collection and a sprite name, so only
		// Load(collection, sprite) is accepted.
		throw new NotSupportedException (gameObject.name + ": Loading KSprite without parameters doesn't supported!");
	}

	public virtual void Load (string collection, string sprite)
	{
		CollectionPath = collection;
		SpriteName = sprite;
		tk2dSpriteCollectionData data = Resources.Load (CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		_sprite = gameObject.AddComponent<tk2dSprite>();
		_sprite.SetSprite (data, SpriteName);
		_sprite.SortingOrder = SortingOrder;
		_sprite.gameObject.layer = Layer;
		_sprite.color = Color;
		
		if (CalculateNormals)
		{
			Mesh mesh = gameObject.GetComponent<MeshFilter>().mesh;
			mesh.RecalculateNormals();
		}
		
		if (MakeBoxCollider)
		{
			gameObject.AddComponent<BoxCollider2D>();
		}
		
		base.Load ();
	}

	public override Vector2 Size { 
		// The size is read from the sprite's bounds and cannot be set.
		get { return Sprite.GetBounds ().size; }
		set { throw new NotImplementedException ("You can not set a KSprite size!"); }
	}

	public override Color Color {
		get {
			return base.Color;
		}
		set {
			base.Color = value;
			if (_isLoaded)
				Sprite.color = value;
		}
	}

	public KSprite Clone ()
	{
		// The copy gets this layer, parent and local position before it loads, so Load applies
		// that layer to the new sprite. Color, sorting order and inner scale are not copied.
		KSprite kSprite = new GameObject (gameObject.name + "Copy").AddComponent<KSprite>();
		kSprite.Layer = this.Layer;
		kSprite.transform.parent = this.transform.parent;
		kSprite.transform.localPosition = this.transform.localPosition;
		kSprite.Load (this.CollectionPath, this.SpriteName);

		return kSprite;
	}
}
