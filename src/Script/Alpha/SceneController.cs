using System.Collections;
using UnityEngine;

namespace Alpha
{
    // Lives from the boot scene on: runs the actions, owns the camera and the dialogs pool.
    public class SceneController : MonoBehaviour
    {
        private static SceneController _instance;
        private DialogsPool _dialogsPool;

        public static SceneController Instance
        {
            get { return _instance; }
        }

        public static bool IsShuttingDown { get; private set; }

        public ActionManager ActionManager { get; private set; }

        public Camera camera { get; private set; }

        public tk2dCamera tk2dCamera { get; private set; }

        public GrayscaleEffect GrayscaleEffect { get; private set; }

        // World units are pixels.
        public float PixelsPerMeter
        {
            get { return 1; }
        }

        public bool TouchEnabled
        {
            get { return TouchScript.TouchManager.Instance.enabled; }
            set { TouchScript.TouchManager.Instance.enabled = value; }
        }

        public DialogsPool DialogsPool
        {
            get
            {
                if (_dialogsPool == null) _dialogsPool = new DialogsPool();
                return _dialogsPool;
            }
        }

        private void Awake()
        {
            _instance = this;
            IsShuttingDown = false;
            DontDestroyOnLoad(gameObject);
            ActionManager = new ActionManager();
            camera = GetComponent<Camera>();
            if (camera == null) camera = gameObject.AddComponent<Camera>();
            tk2dCamera = GetComponent<tk2dCamera>();
            if (tk2dCamera == null) tk2dCamera = gameObject.AddComponent<tk2dCamera>();
            // As tk2d sets it up: one pixel a world unit, the screen's lower-left corner at the world's origin.
            camera.orthographic = true;
            camera.orthographicSize = tk2dCamera.nativeResolutionHeight / 2f;
            transform.position = new Vector3(tk2dCamera.nativeResolutionWidth / 2f, tk2dCamera.nativeResolutionHeight / 2f, transform.position.z);
            GrayscaleEffect = gameObject.AddComponent<GrayscaleEffect>();
            GrayscaleEffect.enabled = false;
        }

        private void Update()
        {
            ActionManager.Update(Time.deltaTime);
        }

        private void OnApplicationQuit()
        {
            IsShuttingDown = true;
        }

        // The callback gets the picture of the world area on a later frame (blank: nothing is drawn).
        public void TakeScreenshot(ViewType view, Rect area, System.Action<Texture2D> callback)
        {
            StartCoroutine(Capture(area, callback));
        }

        private IEnumerator Capture(Rect area, System.Action<Texture2D> callback)
        {
            yield return new WaitForEndOfFrame();
            callback(new Texture2D((int)(area.width * PixelsPerMeter), (int)(area.height * PixelsPerMeter), TextureFormat.ARGB32, false));
        }
    }
}
