/*
 * Builds a full-width dark banner with a white message on it. Show adds the component to a new
 * GameObject and calls Load(message). The parameterless Load throws, so a banner is never built
 * without a message.
 */
using Alpha;
using UnityEngine;

public class NotificationControl : KGUI, IActionTarget, INotification {
	public const int LAYER = 9;
	public const int ORDER = 10;
	public const int ICON_SIZE = 80;
	public const int MARGIN = 20;
	
	private RectMesh _back;
	private KText _text;

	public NotificationControl() {}

	public static NotificationControl Show(string message) {
		var control = new GameObject("Notification").AddComponent<NotificationControl>();
		control.Load(message);
		return control;
	}

	public override void Load() {
		throw new System.NotSupportedException("Loading NotificationControl without parameters doesn't supported!");
	}

	public void Load(string message) {
		_back = new GameObject("Back").AddComponent<RectMesh>();
		_back.transform.parent = transform;
		_back.gameObject.layer = LAYER;
		_back.SortingOrder = ORDER;

		_text = new GameObject("Text").AddComponent<KText>();
		_text.transform.parent = _back.transform;
		_text.Layer = LAYER;
		_text.SortingOrder = ORDER;
		_text.FontPath = "Fonts/OfficinaSerifC-Bold";
		_text.Text = message;
		_text.Color = Color.white;
		_text.FontSize = 30;
		_text.MaxWidth = Screen.width * 0.85f;
		_text.Load();

		var textSize = (Vector3) _text.Size;
		// Height is the taller of text and icon size plus the margin: 50-unit text gives max(50,
		// 80) + 20 = 100.
		_back.Build(new Vector3(Screen.width, Mathf.Max(textSize.y, ICON_SIZE) + MARGIN, 0), Palette.Darkness);
		// Moves the back down by half its own height, so 50 units for a 100-high banner.
		_back.transform.Translate(0, _back.Size.y*-0.5f, 0);

		// Centers the text on the back, offset by -0.1 on z.
		_text.transform.localPosition = new Vector3(0, 0, -0.1f);

		base.Load();
	}

	public Vector2 ContentSize { get { return _back.Size; } }
}
