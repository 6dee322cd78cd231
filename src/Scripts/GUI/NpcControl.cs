/*
 * Builds one NPC entry: an icon sprite with a name text. The entry is darkened and shown as "???"
 * when the real player hasn't unlocked that NPC. Load(int) returns whether the NPC is unlocked.
 * Tapping an unlocked icon opens that person's dialog through the scene's dialog pool.
 */
using Alpha;
using SmartLocalization;
using TouchScript.Gestures;
using UnityEngine;

public class NpcControl : KGUI {
	/// <summary>
	/// Shared by every locked icon. It is made once from the first locked icon's material and then
	/// assigned through sharedMaterial.
	/// </summary>
	private static Material _lockedMaterial;

	private KSprite _icon;
	private KText _name;
	private bool _locked;

	public bool Load(int npc) {
		_locked = !Player.RealPlayer.GetNpcUnlocked(npc);

		_icon = new GameObject("Icon").AddComponent<KSprite>();
		_icon.transform.parent = transform;
		_icon.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
		_icon.Load("Atlases/NPC/NPC", npc.ToString());

		if (_locked) {
			var meshRenderer = _icon.GetComponent<MeshRenderer>();
			if (_lockedMaterial == null) {
				_lockedMaterial = meshRenderer.material;
				_lockedMaterial.shader = Shader.Find("Simple/Color");
				_lockedMaterial.color = Palette.DarkBack;
			}
			meshRenderer.sharedMaterial = _lockedMaterial;
		}
		
		_name = new GameObject("Name").AddComponent<KText>();
		_name.transform.parent = transform;
		_name.FontPath = "Fonts/OfficinaSerifC-Bold";
		_name.FontSize = 22;
		_name.Color = Palette.AlmostBlack;
		// Locked NPCs get placeholder text in place of the localized name under the key
		// Person.<npc>.
		_name.Text = _locked ? "???" : LangLibrary.GetText("Person." + npc);
		_name.Load();

		_icon.transform.localPosition = new Vector3(0, _name.Size.y*0.5f + 20, -1);
		// The name's y comes from the icon sprite's untrimmed height: minus half of it, plus 85.
		_name.transform.localPosition = new Vector3(0, _icon.Sprite.GetUntrimmedBounds().size.y*-0.5f + 85, -3);

		_icon.gameObject.AddComponent<BoxCollider2D>();
		var tap = _icon.gameObject.AddComponent<TapGesture>();
		tap.StateChanged += delegate {
			// Acts only when the tap ends. _locked is read at tap time.
			if (tap.State != Gesture.GestureState.Ended || _locked) { return; }
			SceneController.Instance.DialogsPool.ShowDialog(Dialogs.HistoricalPerson(npc, null));
		};

		base.Load();
		return !_locked;
	}

	public override void Load() {
		throw new System.NotSupportedException("NpcControl: Loading without parameters not supported!");
	}

	public override Color Color {
		get { return _icon.Color; }
		set {
			// Only the incoming alpha is applied; the icon and the name keep their own RGB.
			_icon.Color = Help.SetOpacity(_icon.Color, value.a);
			_name.Color = Help.SetOpacity(_name.Color, value.a);
		}
	}
}
