using UnityEngine;

public class KSlicedSprite : KSprite 
{
	private tk2dSlicedSprite _sprite;

	public override tk2dBaseSprite Sprite { get { return _sprite; } }
	public override Vector2 Size 
	{ 
		get { return _sprite.dimensions; } 
		set { _sprite.dimensions = value; } 
	}

	/// <summary>
	/// Sets the border of sliced sprite (in pixels)
	/// </summary>
	/// <param name='left'>
	/// Left border width.
	/// </param>
	/// <param name='bottom'>
	/// Bottom border height.
	/// </param>
	/// <param name='right'>
	/// Right border width.
	/// </param>
	/// <param name='top'>
	/// Top border height.
	/// </param>
	public void SetBorder (float left, float bottom, float right, float top)
	{
		_sprite.SetBorder (left, bottom, right, top);
	}

	public tk2dBaseSprite.Anchor Anchor 
	{ 
		get { return _sprite.anchor; } 
		set { _sprite.anchor = value; } 
	}

	public override void Load (string collection, string sprite)
	{
		CollectionPath = collection;
		SpriteName = sprite;
		tk2dSpriteCollectionData data = Resources.Load (CollectionPath, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		_sprite = gameObject.AddComponent<tk2dSlicedSprite>();
		_sprite.SetSprite (data, SpriteName);
		_sprite.SortingOrder = SortingOrder;
		_sprite.gameObject.layer = Layer;
		_sprite.color = Color;
		_sprite.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
		
		if (CalculateNormals)
		{
			Mesh mesh = gameObject.GetComponent<MeshFilter>().mesh;
			mesh.RecalculateNormals();
		}
		
		if (MakeBoxCollider)
		{
			gameObject.AddComponent<BoxCollider2D>();
		}
		
		_isLoaded = true;
	}
}
