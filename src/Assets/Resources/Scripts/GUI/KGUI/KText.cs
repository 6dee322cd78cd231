/*
 * Shows a text string as a GUI element through a TextLabel component. Font size, alignment, text,
 * color and max width are kept in fields and pushed to the label when it exists, so they can be
 * set before Load. Load adds the label, loads the font from FontPath and copies every stored value
 * onto it once. It returns early if the text is already loaded.
 */
using Alpha;
using UnityEngine;

[AddComponentMenu("K HUD/KText")]
public class KText : KGUI
{
	private string _text = "0";

	public string FontPath;
	
	private TextLabel.HorizontalAlignment _horizontal;
	private TextLabel.VerticalAlignment _vertical;
	
	private int _fontSize;
	private float _maxWidth;

	[HideInInspector]
	public TextLabel Label;

	public bool StartFadingFromCurrentA;
	
	public TextLabel.HorizontalAlignment HorizontalAlignment
	{
		get { return _horizontal; }
		set
		{
			_horizontal = value;
			if (Label != null)
				Label.Horizontal = value;
		}
	}
	
	public TextLabel.VerticalAlignment VerticalAlignment 
	{
		get { return _vertical; }
		set
		{
			_vertical = value;
			if (Label != null)
				Label.Vertical = value;
		}
	}
	
	public int FontSize 
	{
		get 
		{  
			return _fontSize;
		}
		set 
		
		{  
			_fontSize = value;
			if (Label != null)
				Label.FontSize = value;
		}
	}
	
	public override int SortingOrder 
	{
		get { return base.SortingOrder; } 
		set 
		{ 
			base.SortingOrder = value;
			if (_isLoaded)
				Label.SortingOrder = value;
		}
	}

	public override int Layer 
	{
		get { return base.Layer; } 
		set
		{
			base.Layer = value;
			if (_isLoaded)
				gameObject.layer = value;
		}
	}

	public override void Load ()
	{
		if (_isLoaded)
			return;

		Label =	gameObject.AddComponent<TextLabel>();
		Label.Font = Resources.Load<Font> (FontPath);
		
		
		// One specific font path gets a vertical spacing of 5. Any other font keeps the label's
		// default spacing.
		if (FontPath == "Fonts/OfficinaSerifC-Bold")
		{
			Label.SpacingY = 5;
		}
		
		Label.FontSize = FontSize;
		Label.Text = Text;
		Label.Color = _color;
		Label.Horizontal = HorizontalAlignment;
		Label.Vertical = VerticalAlignment;
		Label.SortingOrder = SortingOrder;		
		Label.gameObject.layer = Layer;
		// MaxWidth is kept in scene units and turned into whole pixels. For example, 2.5 at 100
		// pixels per meter gives 250, and any fraction is cut off.
		Label.MaxWidth = (int)(_maxWidth * SceneController.Instance.PixelsPerMeter);

		base.Load ();
	}


	public override Vector2 Size { get { return Label.Size; } }

	public override Color Color
	{
		get { return _color; }
		set { _color = value; if (Label != null) Label.Color = value; }
	}

	public string Text 
	{
		get { return _text; }
		set { _text = value; if (Label != null) Label.Text = value; }
	}

	public float MaxWidth
	{
		get { return _maxWidth; }
		// The same unit-to-pixel conversion as in Load applies, but only when the label already
		// exists.
		set { _maxWidth = value; if (Label != null)	Label.MaxWidth = (int)(value * SceneController.Instance.PixelsPerMeter); }
	}
}
