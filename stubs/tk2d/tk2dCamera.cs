// Stand-in for 2D Toolkit: tk2dCamera, a portrait native resolution whose screen extents match it (one pixel a world unit).
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    public int nativeResolutionWidth = 640;
    public int nativeResolutionHeight = 1136;

    /// <summary>The visible area in world units.</summary>
    public Rect ScreenExtents { get { return new Rect(0, 0, nativeResolutionWidth, nativeResolutionHeight); } }
}
