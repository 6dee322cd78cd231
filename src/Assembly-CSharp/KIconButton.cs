/*
 * Simple button with a KSprite icon child, built during Load from CollectionPath and IconName. The
 * icon then follows the button's sorting order, layer and alpha.
 */
using UnityEngine;

public class KIconButton : KSimpleButton
{
	public string CollectionPath;

	public string IconName;

	public KSprite Icon;

	[System.Obsolete("Hide text 'case you don't need it if you use this button")]
	public new string FontPath
	{
		get
		{
			return string.Empty;
		}
	}

	public override int SortingOrder
	{
		get
		{
			return base.SortingOrder;
		}
		set
		{
			base.SortingOrder = value;
			// Icon is null until Load runs, so earlier assignments reach only the base.
			if (Icon != null)
			{
				Icon.SortingOrder = value;
			}
		}
	}

	public override int Layer
	{
		get
		{
			return base.Layer;
		}
		set
		{
			base.Layer = value;
			if (Icon != null)
			{
				Icon.Layer = value;
			}
		}
	}

	public override void Load()
	{
		base.Load();
		Icon = new GameObject("Icon").AddComponent<KSprite>();
		Icon.transform.parent = base.transform;
		Icon.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		// This copies the button's current sorting order and layer, because the setters above only
		// pass on later changes.
		Icon.SortingOrder = SortingOrder;
		Icon.Layer = Layer;
		Icon.Load(CollectionPath, IconName);
	}

	public override Color Color
	{
		get
		{
			return base.Color;
		}
		set
		{
			base.Color = value;
			// Only alpha is passed on, and the icon keeps its own RGB.
			Icon.Color = new Color(Icon.Color.r, Icon.Color.g, Icon.Color.b, value.a);
		}
	}
}
