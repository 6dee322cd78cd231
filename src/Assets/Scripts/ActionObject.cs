using UnityEngine;

using Alpha;

/// <summary>
/// Base class for actioned objects.
/// </summary>
public class ActionObject : UnityObject, IActionTarget
{
	protected Vector2 _size;


	// Tricky thing. Defines where action affects.
	// True, if action affects to self position.
	// False, if action also affects to position of parent.
	private bool _local;


	protected Color _color = Color.white;

	
	/// <summary>
	/// OnDestroy
	/// </summary>
	protected virtual void
	OnDestroy()
	{
		// Removes this target from the action manager when the GameObject is destroyed, so no
		// action keeps driving a destroyed object.
		StopAllActions();
	}
	
	/// <summary>
	/// Size
	/// </summary>
	public virtual Vector2
	Size
	{
		get
		{
			return _size;
		}

		
		set
		{
			_size = value;
		}
	}
	
	
	/// <summary>
	/// Position
	/// </summary>
	public virtual Vector3
	Position
	{
		get
		{
			// Local mode reads and writes in parent space. Otherwise it uses world space, where an
			// action's motion carries through the parent's transform.
			return (_local) ? transform.localPosition : transform.position;
		}

		
		set
		{
			if(_local)
				transform.localPosition = value;
			else
				transform.position = value;
		}
	}
	
	
	/// <summary>
	/// Rotation
	/// </summary>
	public virtual Vector3
	Rotation
	{
		get
		{
			// Unity returns Euler angles in 0..360, so setting (0, 0, -10) reads back as (0, 0,
			// 350).
			return (_local) ? transform.localRotation.eulerAngles : transform.rotation.eulerAngles;
		}

		
		set
		{
			if(_local)
				transform.localRotation = Quaternion.Euler(value);
			else
				transform.rotation = Quaternion.Euler(value);

		}
	}
	
	
	/// <summary>
	/// Scale
	/// </summary>
	public virtual Vector3
	Scale
	{
		get
		{
			// Scale is always local and ignores ActionsLocalMode.
			return transform.localScale;
		}

		
		set
		{
			transform.localScale = value;
		}
	}
	
	
	/// <summary>
	/// Color
	/// </summary>
	public virtual Color
	Color
	{
		get
		{
			return _color;
		}

		
		set
		{
			_color = value;
		}
	}
	
	
	/// <summary>
	/// Visible
	/// </summary>
	public virtual bool
	Visible
	{
		get
		{
			return gameObject.activeSelf;
		}

		
		set
		{
			gameObject.SetActive(value);
		}
	}
	
	
	/// <summary>
	/// ActionsLocalMode
	/// </summary>
	public virtual bool
	ActionsLocalMode
	{
		get
		{
			return _local;
		}

		
		set
		{
			_local = value;
		}
	}
	
	
	/// <summary>
	/// RunAction
	/// </summary>
	/// <param name = "action"></param>
	public virtual void
	RunAction(Action action)
	{
		// Calls are skipped during scene shutdown, so SceneController.Instance is never touched
		// then.
		if(!SceneController.IsShuttingDown)
			SceneController.Instance.ActionManager.AddAction(this, action);
	}


	/// <summary>
	/// StopAction
	/// </summary>
	/// <param name = "action"></param>
	public virtual void
	StopAction(Action action)
	{
		if(!SceneController.IsShuttingDown)
			SceneController.Instance.ActionManager.RemoveAction(this, action);
	}


	/// <summary>
	/// StopAction
	/// </summary>
	/// <param name = "tag"></param>
	public virtual void
	StopAction(int tag)
	{
		if(!SceneController.IsShuttingDown)
			SceneController.Instance.ActionManager.RemoveAction(this, tag);
	}


	/// <summary>
	/// StopAllActions
	/// </summary>
	public virtual void
	StopAllActions()
	{
		if(!SceneController.IsShuttingDown)
			SceneController.Instance.ActionManager.RemoveTarget(this);
	}
}
