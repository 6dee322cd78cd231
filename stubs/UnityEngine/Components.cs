// Stand-in for Unity's UnityEngine components: camera, audio, renderers, mesh filter, particles, 2D colliders, GUIText.
// Nothing is drawn or heard: each keeps its values.
using UnityEngine.Rendering;

namespace UnityEngine
{
    // Plain orthographic maths over the camera's pixel rect on the Screen.
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float depth { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }

        // The first active, enabled camera.
        public static Camera main
        {
            get
            {
                // Unity's Camera.main returns the first enabled camera tagged MainCamera. This
                // stub ignores tags and takes the first active, enabled camera of any kind.
                foreach (GameObject gameObject in EngineHost.AllObjects)
                {
                    Camera camera = gameObject.GetComponent<Camera>();
                    if (camera != null && camera.enabled && gameObject.activeInHierarchy)
                        return camera;
                }
                return null;
            }
        }

        float UnitsPerPixel { get { return orthographicSize * 2 / pixelRect.height; } }

        /// <summary>
        /// The orthographic flag is never read, so a perspective camera is mapped as orthographic
        /// here, unlike Unity.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect pixels = pixelRect;
            Vector3 local = new Vector3((position.x - pixels.center.x) * UnitsPerPixel, (position.y - pixels.center.y) * UnitsPerPixel, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect pixels = pixelRect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / UnitsPerPixel + pixels.center.x, local.y / UnitsPerPixel + pixels.center.y, local.z);
        }
    }

    // A clip counts as playing until its length has passed in Time.time.
    public sealed class AudioSource : Behaviour
    {
        float _endTime;
        float _oneShotEndTime;
        bool _playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public bool mute { get; set; }

        public bool isPlaying { get { return (_playing && (loop || Time.time < _endTime)) || Time.time < _oneShotEndTime; } }

        float Length(AudioClip audioClip) { return audioClip == null ? 0 : audioClip.length; }

        public void Play()
        {
            _playing = clip != null;
            _endTime = Time.time + Length(clip);
        }

        public void PlayOneShot(AudioClip audioClip) { PlayOneShot(audioClip, 1); }

        public void PlayOneShot(AudioClip audioClip, float volumeScale)
        {
            _oneShotEndTime = System.Math.Max(_oneShotEndTime, Time.time + Length(audioClip));
        }

        public void Stop()
        {
            _playing = false;
            _oneShotEndTime = 0;
        }
    }

    public class Renderer : Component
    {
        Material _material;
        bool _instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        public LightProbeUsage lightProbeUsage { get; set; }
        public ReflectionProbeUsage reflectionProbeUsage { get; set; }

        public Material sharedMaterial
        {
            get { return _material; }
            set { _material = value; _instanced = false; }
        }

        // As Unity: the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!_instanced)
                {
                    _material = _material == null ? new Material() : new Material(_material);
                    _instanced = true;
                }
                return _material;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshFilter : Component
    {
        Mesh _mesh;

        public Mesh mesh { get { if (_mesh == null) _mesh = new Mesh(); return _mesh; } set { _mesh = value; } }
    }

    public sealed class ParticleSystem : Component
    {
        bool _playing;

        /// <summary>
        /// This stays true until Stop in this stub. In Unity it turns false by itself once a
        /// non-looping system has finished.
        /// </summary>
        public bool isPlaying { get { return _playing; } }

        public void Play() { _playing = true; }
        public void Stop() { _playing = false; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public sealed class GUIText : Behaviour
    {
        public string text { get; set; }
        public TextAnchor anchor { get; set; }
    }
}
