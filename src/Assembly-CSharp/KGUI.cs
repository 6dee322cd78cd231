/*
 * Base for HUD elements. A subclass does its own setup in Load and then calls base.Load, which
 * marks the element loaded and turns off shadows and probes on any mesh renderer. Start calls Load
 * itself only if nobody has loaded the element yet. A callback in _onDestroy runs when the object
 * is destroyed.
 */
using Alpha;
using UnityEngine;
using UnityEngine.Rendering;

public class KGUI : ActionObject
{
	private int _sortingOrder;

	public bool IsLocked;

	protected bool _isLoaded;

	protected System.Action _onDestroy;

	public virtual int SortingOrder
	{
		get
		{
			return _sortingOrder;
		}
		set
		{
			_sortingOrder = value;
		}
	}

	public virtual int Layer
	{
		get
		{
			return base.gameObject.layer;
		}
		set
		{
			base.gameObject.layer = value;
		}
	}

	public virtual void Load()
	{
		_isLoaded = true;
		MeshRenderer meshRenderer = base.gameObject.GetComponent<MeshRenderer>();
		if (meshRenderer != null)
		{
			meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
			meshRenderer.receiveShadows = false;
			meshRenderer.lightProbeUsage = LightProbeUsage.Off;
			meshRenderer.reflectionProbeUsage = ReflectionProbeUsage.Off;
		}
	}

	protected virtual void Start()
	{
		if (!_isLoaded)
		{
			Load();
		}
	}

	/// <summary>
	/// Each axis is read three ways. Values above 1 are absolute coordinates, and negative values
	/// are offsets back from the screen's far edge. Values from 0 to 1 are fractions of the screen
	/// size. With a 1080 width, x=0.5 gives 540, x=-100 gives 980 and x=1 gives 1080.
	/// </summary>
	public void NativePosition(float x, float y, float z = 0f)
	{
		float posX;
		if (x > 1f)
		{
			posX = x;
		}
		else if (x < 0f)
		{
			posX = Help.ScreenSize.x + x;
		}
		else
		{
			posX = Help.ScreenSize.x * x;
		}
		float posY;
		if (y > 1f)
		{
			posY = y;
		}
		else if (y < 0f)
		{
			posY = Help.ScreenSize.y + y;
		}
		else
		{
			posY = Help.ScreenSize.y * y;
		}
		base.gameObject.transform.position = new Vector3(posX, posY, z);
	}

	public void NativePosition(Vector3 v)
	{
		NativePosition(v.x, v.y, v.z);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_onDestroy != null)
		{
			_onDestroy();
		}
	}

	public virtual void Close(System.Action callBack)
	{
	}
}
