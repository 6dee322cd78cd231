// Stand-in for TouchScript: TouchManager (layers and the on/off switch `enabled`) and its touch layers.
using System.Collections.Generic;
using TouchScript.Layers;
using UnityEngine;

namespace TouchScript
{
    public sealed class TouchManager : MonoBehaviour
    {
        static TouchManager _instance;
        readonly List<TouchLayer> _layers = new List<TouchLayer>();

        static TouchManager()
        {
            EngineHost.Resetting += () => _instance = null;
        }

        /// <summary>Created on first use, on a persistent object "TouchManager".</summary>
        public static TouchManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var holder = new GameObject("TouchManager");
                    DontDestroyOnLoad(holder);
                    _instance = holder.AddComponent<TouchManager>();
                }
                return _instance;
            }
        }

        public IList<TouchLayer> Layers { get { return _layers.AsReadOnly(); } }

        /// <summary>Puts the layer at that index (moving it if it is there already).</summary>
        public bool AddLayer(TouchLayer layer, int index)
        {
            if (layer == null)
                return false;
            _layers.Remove(layer);
            _layers.Insert(Mathf.Min(index, _layers.Count), layer);
            return true;
        }

        public void ChangeLayerIndex(int at, int to)
        {
            var layer = _layers[at];
            _layers.RemoveAt(at);
            _layers.Insert(to, layer);
        }
    }
}

namespace TouchScript.Layers
{
    public abstract class TouchLayer : MonoBehaviour
    {
    }

    public class CameraLayer2D : TouchLayer
    {
    }
}
