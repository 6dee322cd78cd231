/*
 * A button shaped as a skewed quadrilateral. Awake adds a polygon mesh, a polygon collider and a
 * separate text label. GenerateVertices rebuilds the mesh and the collider outline from Size and
 * Skew whenever either of them changes. Load deactivates the inherited Label child and the box
 * collider, then sets up its own label from the button's font and text settings. The pressed tint
 * is derived from NormalColor when first read and is kept until NormalColor changes.
 */
using Alpha;
using UnityEngine;

public class KSkewedSimpleButton : KButton
{
	private const float COLOR_SHIFT = 0.1f;
	
	public static readonly Vector2 DEFAULT_SIZE = new Vector2 (235, 75);
	
	private Color _normalColor = Palette.Red;

	private PolygonMesh _mesh;
	private PolygonCollider2D _collider;
	private TextLabelEx _label;
	private Color? _pressedColor;

	protected override void Awake ()
	{
		base.Awake ();
		
		_mesh = gameObject.AddComponent<PolygonMesh> ();
		_collider = gameObject.AddComponent<PolygonCollider2D> ();
		// The label sits on its own child object, just in front of the button at z -0.1.
		_label = new GameObject ("LabelEx").AddComponent<TextLabelEx> ();
		_label.transform.parent = transform;
		_label.transform.localPosition = new Vector3 (0, 0, -0.1f);
		// The default size takes its width from Help.ScreenSize and its height of 190 from the
		// next line.
		_size = Help.ScreenSize;
		_size.y = 190;
	}

	public TextLabelEx Label { get { return _label; } }
	public Vector2 Skew { 
		get { return _label.Skew; }
		// Skew is stored on the label itself, and each change rebuilds the outline.
		set { _label.Skew = value; GenerateVertices (); }
	}

	private void GenerateVertices ()
	{
		Vector2 offset = Vector2.zero;
		if (Skew.x != 0)
		{
			// A horizontal skew shifts the top and bottom edges in opposite directions: Size (200,
			// 100) with Skew.x 0.4 gives offset.x 20, so the top edge runs from -80 to 120 and the
			// bottom edge from -120 to 80.
			offset.x = Size.y * Skew.x * 0.5f;
		}
		if (Skew.y != 0)
		{
			offset.y = Size.x * Skew.y * 0.5f;
		}
		Vector2 half = Size * 0.5f;
		// Corners run bottom-left, top-left, top-right, bottom-right, and the collider below uses
		// the same points, so the hit area matches the drawn shape.
		_mesh.Vertices = new Vector3[] 
		{
			new Vector3 (-half.x - offset.x, -half.y - offset.y, 0),
			new Vector3 (-half.x + offset.x, half.y - offset.y, 0),
			new Vector3 (half.x + offset.x, half.y + offset.y, 0),
			new Vector3 (half.x - offset.x, -half.y + offset.y, 0)
		};

		_mesh.UpdateView ();

		_collider.points = new Vector2[]
		{
			new Vector2 (-half.x - offset.x, -half.y - offset.y),
			new Vector2 (-half.x + offset.x, half.y - offset.y),
			new Vector2 (half.x + offset.x, half.y + offset.y),
			new Vector2 (half.x - offset.x, -half.y + offset.y)
		};
	}

	public Color NormalColor
	{
		get { return _normalColor; }
		set { _normalColor = value; _pressedColor = null; }
	}
	
	public Color PressedColor
	{
		get
		{
			if (!_pressedColor.HasValue)
			{
				_pressedColor = new Color (_normalColor.r + COLOR_SHIFT, _normalColor.g + COLOR_SHIFT, _normalColor.b + COLOR_SHIFT, _normalColor.a);
			}
			
			return _pressedColor.Value;
		}
		
		set { _pressedColor = value; }
	}

	public override int Layer {
		get { return base.Layer; } 
		set {
			base.Layer = value;
			if (_isLoaded) 
			{ 
				_mesh.gameObject.layer = value;
				Label.gameObject.layer = value;
			}
		}
	}
	
	public override States State 
	{
		get { return _state; }
		set 
		{
			_state = value;
			if (_state == States.Pressed)
			{
				if (_mesh != null)
					_mesh.Color = PressedColor;
			}
			else
			{
				if (_mesh != null)
					_mesh.Color = NormalColor;
			}
		}
	}
	
	public override Vector2 Size 
	{ 
		get { return _size; }
		set 
		{ 
			_size = value; 
			
			if (Label != null)
				Label.MaxWidth = (int)(_size.x * 0.9f);

			// Rebuilding here keeps the mesh and collider outline in step with the new size.
			GenerateVertices ();
		}
	}
	
	public override void Load ()
	{
		_mesh.Color = NormalColor;
		
		base.Load ();
		
		// Text is shown through _label instead, so the child named Label is deactivated.
		transform.FindChild ("Label").gameObject.SetActive (false);
		
		// With the box collider off, the skewed PolygonCollider2D is left as the hit area.
		GetComponent<BoxCollider2D>().enabled = false;
		
		if (FontPath != string.Empty) 
		{
			_label.gameObject.layer = Layer;
			_label.transform.parent = gameObject.transform;
			_label.SortingOrder = SortingOrder;
			// The text is moved by the offsets and placed slightly in front of the mesh, at z
			// -0.02.
			_label.transform.localPosition = new Vector3 (TextOffsetX, TextOffsetY, -0.02f);
			_label.Font = Resources.Load<Font> (FontPath);
			_label.FontSize = FontSize;
			_label.Text = Text;
			_label.Color = TextColor;
			_label.Horizontal = TextHorizontalAnchor;
			_label.Vertical = TextVerticalAnchor;
			_label.MaxWidth = (int)(_size.x * 0.9f);
		}

		// The self-assignment runs the SortingOrder setter again after loading.
		SortingOrder = SortingOrder;
	}

	public override string Text 
	{
		// Text goes straight to _label, not to the deactivated Label child.
		get { return _label.Text; } 
		set { _label.Text = value; }
	}

	public override Color Color {
		get { 
			if (!_isLoaded)
				Load ();
			
			return _mesh.Color; 
		}
		set {
			
			if (!_isLoaded)
				Load ();
			
			if (_mesh != null)
				_mesh.Color = value;
			
			if (Label != null)
				Label.Color = new Color (Label.Color.r, Label.Color.g, Label.Color.b, value.a);
		}
	}
}
