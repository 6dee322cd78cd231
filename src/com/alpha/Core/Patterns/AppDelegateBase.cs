/*
 * Base component whose empty virtual hooks subclasses override for application start, quit and
 * becoming active or inactive; IsActive can only be set inside the same assembly.
 */
using UnityEngine;

public class AppDelegateBase : MonoBehaviour
{
	#region Private fields
	bool _isActive = true;
	#endregion
	
	
	#region Properties
	public bool IsActive
	{
		get { return _isActive; }
		internal set { _isActive = value; }
	}
	#endregion
	
	#region Pseudo private functions (internal)
	protected internal virtual void ApplicationInit()
	{
	}
	
	protected internal virtual void ApplicationQuit()
	{
	}
	
	protected internal virtual void ApplicationBecomeActive()
	{
	}
	
	protected internal virtual void ApplicationResignActive()
	{
	}
	#endregion
}
