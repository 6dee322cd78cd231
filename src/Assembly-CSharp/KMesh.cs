/*
 * Element drawn as a rectangle mesh that must be built with Load(size, color); the parameterless
 * Load throws. A sorting order set before loading is stored and applied once the mesh exists.
 */
using System;
using UnityEngine;

public class KMesh : KGUI
{
	private RectMesh _mesh;

	private int _sortingOrder;

	public override int SortingOrder
	{
		get
		{
			return _sortingOrder;
		}
		set
		{
			_sortingOrder = value;
			if (_mesh != null)
			{
				_mesh.SortingOrder = value;
			}
		}
	}

	public override void Load()
	{
		throw new NotSupportedException("Loading KMesh without parameters doesn't supported!");
	}

	public void Load(Vector3 size, Color color)
	{
		_mesh = base.gameObject.AddComponent<RectMesh>();
		_mesh.SortingOrder = _sortingOrder;
		_mesh.Build(size, color);
		base.Load();
	}

	/// <summary>
	/// Size and Color read _mesh directly, so they need Load(size, color) to have run.
	/// </summary>
	public override Vector2 Size
	{
		get
		{
			return _mesh.Size;
		}
		set
		{
			_mesh.Size = value;
		}
	}

	public override Color Color
	{
		get
		{
			return _mesh.Color;
		}
		set
		{
			_mesh.Color = value;
		}
	}
}
