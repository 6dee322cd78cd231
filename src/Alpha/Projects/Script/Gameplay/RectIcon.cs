using UnityEngine;

/// <summary>
/// Represents 3D icon
/// </summary>
public class RectIcon : RectMesh {
	/// <summary>
	/// The KSprize of this icon
	/// </summary>
	private KSprite _icon;
	
	/// <summary>
	/// Gets or sets the layer.
	/// </summary>
	/// <value>The layer index</value>
	public int Layer {
		get { return gameObject.layer; }
		set { 
			gameObject.layer = value;
			if (_icon != null) {
				_icon.Layer = value;
			}
		}
	}

	/// <summary>
	/// Gets or sets the sorting order (displaying order).
	/// </summary>
	/// <value>The sorting order index</value>
	public override int SortingOrder {
		get { return base.SortingOrder; }
		set {
			if (_icon != null) {
				_icon.SortingOrder = value;
			}
			base.SortingOrder = value;
		}
	}
	
	/// <summary>
	/// Builds the specified size.
	/// </summary>
	/// <param name="size">The size</param>
	/// <param name="color">The color</param>
	/// <param name="collection">The atlas path</param>
	/// <param name="iconName">The icon name</param>
	public void Build(Vector3 size, Color color, string collection, string iconName) {
		Build(size, color);
		
		_icon = new GameObject("Icon").AddComponent<KSprite>();
		_icon.transform.parent = transform;
		_icon.gameObject.layer = Layer;
		_icon.SortingOrder = SortingOrder;
		_icon.transform.localPosition = new Vector3(0, 0, -0.1f);
		_icon.Load(collection, iconName);
	}
}
