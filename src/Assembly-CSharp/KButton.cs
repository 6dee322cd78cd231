/*
 * Builds a touch button with an optional text label. The label is created in Load only when
 * FontPath is set, and press, release and tap gestures drive the button's visual state and sounds.
 * A press moves the button to Pressed and a release returns it to Normal and plays a click. A tap
 * raises OnPressed. Disabled buttons skip all three, except that a press plays the "can not
 * select" sound if that clip exists.
 */
using System;
using TouchScript.Gestures;
using UnityEngine;

public class KButton : KGUI
{
	/// <summary>
	/// String-backed enumeration. The constructor is protected, so the only values are these static
	/// instances. Code compares them by reference with ==.
	/// </summary>
	public class States
	{
		public static readonly States Normal = new States("Normal");

		public static readonly States Pressed = new States("Pressed");

		public static readonly States Disabled = new States("Disabled");

		public string Value { get; private set; }

		protected States(string value)
		{
			Value = value;
		}

		public override string ToString()
		{
			return Value;
		}
	}

	public TextLabel.HorizontalAlignment TextHorizontalAnchor;

	public TextLabel.VerticalAlignment TextVerticalAnchor;

	public float TextOffsetY;

	public float TextOffsetX;

	/// <summary>
	/// Shared fallback click sound, used by OnUnpress when this button's ClickSfx is null.
	/// </summary>
	public static AudioClip ClickDefaultSfx = null;

	protected KButton.States _state = KButton.States.Normal;

	protected BoxCollider2D collider;

	private KText _label;

	public string FontPath = string.Empty;

	public int FontSize = 36;

	private string _text = string.Empty;

	public Color TextColor = new Color(1f, 1f, 1f, 1f);

	public float ScaleFactor = 0.92f;

	public float TransparencyFactor = 0.6f;

	private PressGesture _pressGesture;

	private ReleaseGesture _releaseGesture;

	private TapGesture _tapGesture;

	public AudioClip ClickSfx;

	public AudioClip InactiveClickSfx;

	public event EventHandler OnPressed;

	public override int SortingOrder
	{
		get
		{
			return base.SortingOrder;
		}
		set
		{
			base.SortingOrder = value;
			if (Label != null)
			{
				Label.SortingOrder = value;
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
			if (Label != null)
			{
				Label.Layer = value;
			}
		}
	}

	/// <summary>
	/// Disabled sets the button's Color, and the label's alpha, to TransparencyFactor (0.6 by
	/// default). Every other state restores alpha 1. The label's RGB is kept either way, so Pressed
	/// and Normal look identical here.
	/// </summary>
	public virtual KButton.States State
	{
		get
		{
			return _state;
		}
		set
		{
			_state = value;
			if (_state == KButton.States.Disabled)
			{
				Color = new Color(1f, 1f, 1f, TransparencyFactor);
				if (Label != null)
				{
					Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, TransparencyFactor);
				}
			}
			else
			{
				Color = new Color(1f, 1f, 1f, 1f);
				if (Label != null)
				{
					Label.Color = new Color(Label.Color.r, Label.Color.g, Label.Color.b, 1f);
				}
			}
		}
	}

	/// <summary>
	/// Before Load there may be no label, so the text is buffered in _text. Load copies it into the
	/// new label. Once the label exists, the getter reads from it.
	/// </summary>
	public virtual string Text
	{
		get
		{
			return (Label != null) ? Label.Text : _text;
		}
		set
		{
			_text = value;
			if (Label != null)
			{
				Label.Text = value;
			}
		}
	}

	public KText Label
	{
		get
		{
			return _label;
		}
		protected set
		{
			_label = value;
		}
	}

	/// <summary>
	/// Runs before Load, so the inactive-press sound is ready by the time the gesture handlers need
	/// it.
	/// </summary>
	protected virtual void Awake()
	{
		InactiveClickSfx = SoundManager.Instance.GetClip("Audio/SFX/ui_can_not_select");
	}

	public override void Load()
	{
		// With an empty FontPath no label is built, and Label stays null. Text, SortingOrder and
		// Layer then only update local values.
		if (FontPath != string.Empty)
		{
			_label = new GameObject("Label").AddComponent<KText>();
			_label.Layer = Layer;
			_label.transform.parent = base.gameObject.transform;
			_label.SortingOrder = SortingOrder;
			// A z of -2 places the label in front of the button face.
			_label.transform.localPosition = new Vector3(TextOffsetX, TextOffsetY, -2f);
			_label.FontPath = FontPath;
			_label.FontSize = FontSize;
			_label.Text = _text;
			_label.Color = TextColor;
			_label.HorizontalAlignment = TextHorizontalAnchor;
			_label.VerticalAlignment = TextVerticalAnchor;
			_label.Load();
		}
		_pressGesture = base.gameObject.AddComponent<PressGesture>();
		_releaseGesture = base.gameObject.AddComponent<ReleaseGesture>();
		_tapGesture = base.gameObject.AddComponent<TapGesture>();
		collider = base.gameObject.AddComponent<BoxCollider2D>();
		// Vector3.Max grows each axis of the collider to at least the minimum touch size. For
		// example, a 40x120 collider with a 90x90 minimum becomes 90x120.
		collider.size = Vector3.Max(collider.size, Help.TouchAreaMinSize);
		_pressGesture.StateChanged += delegate(object sender, GestureStateChangeEventArgs args)
		{
			if (args.State == Gesture.GestureState.Ended)
			{
				if (State != KButton.States.Disabled)
				{
					OnPress();
				}
				else if (InactiveClickSfx != null)
				{
					OnInactivePress();
					SoundManager.Instance.PlaySfx(InactiveClickSfx, false);
				}
			}
		};
		_releaseGesture.StateChanged += delegate(object sender, GestureStateChangeEventArgs args)
		{
			if (args.State == Gesture.GestureState.Ended && State != KButton.States.Disabled)
			{
				OnUnpress();
			}
		};
		_tapGesture.StateChanged += delegate(object sender, GestureStateChangeEventArgs args)
		{
			// The tap is ignored when nobody subscribes to OnPressed.
			if (args.State == Gesture.GestureState.Ended && this.OnPressed != null && State != KButton.States.Disabled)
			{
				InvokePress();
			}
		};
		// base.Load runs last and sets _isLoaded after the label and gestures exist.
		base.Load();
	}

	public virtual void InvokePress()
	{
		if (this.OnPressed != null)
		{
			this.OnPressed(this, EventArgs.Empty);
		}
	}

	protected virtual void OnPress()
	{
		State = KButton.States.Pressed;
	}

	protected virtual void OnInactivePress()
	{
	}

	protected virtual void OnUnpress()
	{
		State = KButton.States.Normal;
		SoundManager.Instance.PlaySfx((ClickSfx == null) ? ClickDefaultSfx : ClickSfx, false);
	}
}
