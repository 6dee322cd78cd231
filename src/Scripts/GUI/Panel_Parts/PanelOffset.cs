/*
 * Zero-width spacer whose Size is Height; setting Size truncates y.
 */
using UnityEngine;

public class PanelOffset : KGUI {
	public int Height;

	public override Vector2 Size {
		get { return new Vector2(0, Height); }
		set { Height = (int)value.y; }
	}
}
