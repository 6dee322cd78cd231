/*
 * Builds one achievement row: an icon (the achievement's own sprite when gained, a "locked" sprite
 * otherwise), a caption and a formatted description, laid out left to right and sized to fit.
 * Load(achievement, size) must be called to create the children; the Layer, SortingOrder and Color
 * overrides then push changes down to them.
 */
using System;
using UnityEngine;

using Alpha;


/// <summary>
/// View of achievement. With radio button state if achievement is gained.
/// </summary>
public class AchievementView : KGUI {
	
	/// <summary>
	/// Gap in pixels between icon and text, also used as padding in the height and the vertical
	/// text placement.
	/// </summary>
	private const float OFFSET = 20;
	
	/// <summary>
	/// Achievement data
	/// </summary>
	public Alpha.Achievement Achievement;
	
	/// <summary>
	/// Achievment icon view
	/// </summary>
	private KSprite _icon;
	
	/// <summary>
	/// Achievment name view
	/// </summary>
	private KText _caption;
	
	/// <summary>
	/// Achievement description view
	/// </summary>
	private KText _description;
	
	public override int
	Layer
	{
		get
		{
			return base.Layer;
		}
		
		
		set
		{
			base.Layer = value;
			// Children exist only after loading, so before that only the base value changes.
			if(_isLoaded)
			{
				_icon.Layer = value;
				_caption.Layer = value;
				_description.Layer = value;
			}
		}
	}
	
	public override int
	SortingOrder {
		get {
			return base.SortingOrder;
		}

		set {
			base.SortingOrder = value;
			if (_isLoaded) {
				_icon.SortingOrder = value;
				_caption.SortingOrder = value;
				_description.SortingOrder = value;
			}
		}
	}
	
	/// <summary>
	/// Load
	/// </summary>
	public override void 
	Load()
	{
		// Only the parameterized overload can build this view.
		throw new NotSupportedException("Loading AchievementView without parameters doesn't supported!");
	}


	/// <summary>
	/// Load the specified achievement and size.
	/// </summary>
	/// <param name="achievement">Achievement.</param>
	/// <param name="size">Size.</param>
	public void
	Load(Alpha.Achievement achievement, Vector2 size = new Vector2())
	{
		Achievement = achievement;

		_icon = new GameObject("Icon").AddComponent<KSprite>();
		_icon.transform.parent = transform;
		_icon.transform.localPosition = new Vector3(0, 0, -0.1f);
		_icon.Layer = Layer;
		_icon.SortingOrder = SortingOrder;
		_icon.Load("Atlases/Achievements/Achievements", achievement.IsGained ? achievement.Name : "locked");
		
		_caption = new GameObject("Caption").AddComponent<KText>();
		_caption.transform.parent = transform;
		_caption.Layer = Layer;
		_caption.SortingOrder = SortingOrder;
		_caption.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
		_caption.VerticalAlignment = TextLabel.VerticalAlignment.Center;
		_caption.FontPath = "Fonts/RALXB";
		_caption.FontSize = 30;
		_caption.Color = Color.white;
		_caption.Text = LangLibrary.GetText(achievement.Caption);
		_caption.Load();
		
		_description = new GameObject("Description").AddComponent<KText>();
		_description.transform.parent = transform;
		_description.Layer = Layer;
		_description.SortingOrder = SortingOrder;
		// Wraps the description to 85% of the screen width less the icon width.
		_description.MaxWidth = Help.ScreenSize.x * 0.85f - _icon.Size.x;
		_description.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
		_description.VerticalAlignment = TextLabel.VerticalAlignment.Center;
		_description.FontSize = 27;
		_description.FontPath = "Fonts/OfficinaSerifC-Bold";
		_description.Color = Color.white;
		// The localized description is a format string; its first placeholder receives Count
		// formatted as money.
		_description.Text = String.Format(LangLibrary.GetText(achievement.Description), Help.FormatMoney(achievement.Count));
		_description.Load();
		
		// Example: icon 100x100, caption 200x30, description 300x60 give width 100+20+300=420 and
		// height max(100, 30+60+40)=130.
		_size.x = _icon.Size.x + OFFSET + Mathf.Max(_caption.Size.x, _description.Size.x);
		_size.y = Mathf.Max(_icon.Size.y, _caption.Size.y + _description.Size.y + OFFSET*2);
		
		// Component-wise max: a requested size can only enlarge the natural one; the default zero
		// vector leaves it unchanged.
		_size = Vector2.Max(_size, size);
		
		// Bottom-left corner relative to the centred view; for 420x130 it is (-210,-65), so the
		// icon centre lands at x=-160 and the text column starts at x=-90.
		Vector2 restPoint = _size * -0.5f;
		_icon.transform.localPosition = new Vector3(restPoint.x + _icon.Size.x*0.5f, 0, 0);
		restPoint.x += _icon.Size.x + OFFSET;
		
		// Description sits below centre and caption above, each offset by half the other's height
		// plus padding; with the sizes above that is y=-21 and y=44. The caption's smaller z puts
		// it in front.
		_description.transform.localPosition = new Vector3(restPoint.x, (_caption.Size.y + OFFSET) * -0.5f + OFFSET*0.2f, -2f);
		_caption.transform.localPosition = new Vector3(restPoint.x, (_description.Size.y + OFFSET) * 0.5f + OFFSET*0.2f, -4f);
		
		base.Load();
	}

	public override Color Color {
		get {
			return base.Color;
		}
		set {
			base.Color = value;
			
			// Only alpha is passed to the children; each keeps its own RGB tint.
			_icon.Color = Help.SetOpacity(_icon.Color, value.a);
			
			_caption.Color = Help.SetOpacity(_caption.Color, value.a);
			
			_description.Color = Help.SetOpacity(_description.Color, value.a);
		}
	}
}
