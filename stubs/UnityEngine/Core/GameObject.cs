// Stand-in for Unity's UnityEngine: GameObject, Component and Behaviour (components, activation, Find, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly Transform _transform;
        internal bool activeFlag = true;
        internal bool inScene;
        internal bool keep;

        public GameObject() : this("New Game Object") { }

        // In the scene at once; while Resources builds a prefab it is a template instead (no messages).
        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            _transform.go = this;
            components.Add(_transform);
            inScene = EngineHost.building == 0;
            if (inScene) EngineHost.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return _transform; } }
        /// <summary>
        /// Any int is stored as it is, unlike Unity, which logs an error for a layer outside 0 to
        /// 31 and keeps the old layer.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return activeFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = _transform.parentTransform;
                return inScene && !destroyed && activeFlag && (parent is null || parent.go.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool was = activeInHierarchy;
            activeFlag = value;
            if (was != activeInHierarchy) Propagate(!was);
        }

        // activeInHierarchy became `active`: Awake/OnEnable, or OnDisable and the coroutines stopped, down the tree.
        internal void Propagate(bool active)
        {
            foreach (Component component in components.ToArray())
            {
                if (activeInHierarchy != active) return;
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour is null || behaviour.destroyed) continue;
                if (active) behaviour.Activate();
                else
                {
                    behaviour.StopAllCoroutines();
                    behaviour.Refresh();
                }
            }
            foreach (Transform child in _transform.children.ToArray())
                if (child.go.activeFlag && child.go.activeInHierarchy == active) child.go.Propagate(active);
        }

        // A tree built out of the scene (a clone) joins it.
        internal void EnterScene()
        {
            inScene = true;
            EngineHost.objects.Add(this);
            foreach (Component component in components)
                if (component is MonoBehaviour) EngineHost.behaviours.Add((MonoBehaviour)component);
            foreach (Transform child in _transform.children) child.go.EnterScene();
        }

        internal void DestroyTree()
        {
            if (destroyed) return;
            if (activeInHierarchy) Propagate(false);
            SendOnDestroy();
            _transform.Detach();
            MarkDestroyed();
        }

        void SendOnDestroy()
        {
            foreach (Component component in components.ToArray())
                if (component is MonoBehaviour behaviour && !behaviour.destroyed)
                {
                    behaviour.StopAllCoroutines();
                    if (behaviour.awakened) EngineHost.Send(behaviour, "OnDestroy");
                }
            foreach (Transform child in _transform.children.ToArray()) child.go.SendOnDestroy();
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            foreach (Component component in components) component.destroyed = true;
            foreach (Transform child in _transform.children) child.go.MarkDestroyed();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Awake (and OnEnable) at once when the object is active; Start before its first Update.
        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.go = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && inScene)
            {
                EngineHost.behaviours.Add(behaviour);
                if (activeInHierarchy) behaviour.Activate();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
                if (component is T found && !component.destroyed) return found;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
                if (type.IsInstanceOfType(component) && !component.destroyed) return component;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            Collect(found, false, true);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                T found = GetComponent<T>();
                if (found != null) return found;
            }
            foreach (Transform child in _transform.children)
            {
                T found = child.go.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive, false);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive, bool selfOnly)
        {
            if (selfOnly || includeInactive || activeInHierarchy)
                foreach (Component component in components)
                    if (component is T match && !component.destroyed) found.Add(match);
            if (!selfOnly)
                foreach (Transform child in _transform.children) child.go.Collect(found, includeInactive, false);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform transform = _transform; !(transform is null); transform = transform.parentTransform)
                if (transform.go.activeInHierarchy)
                {
                    T found = transform.go.GetComponent<T>();
                    if (found != null) return found;
                }
            return default(T);
        }

        // An active object by name, or by path from a root ("Root/Child").
        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/', 2);
            foreach (GameObject gameObject in EngineHost.objects)
            {
                if (gameObject.name != path[0] || !gameObject.activeInHierarchy) continue;
                if (path.Length == 1) return gameObject;
                if (!(gameObject.transform.parentTransform is null)) continue;
                Transform child = gameObject.transform.Find(path[1]);
                if (child != null && child.gameObject.activeInHierarchy) return child.gameObject;
            }
            return null;
        }

        // Calls the method (any access level, with the value or without parameters) on every MonoBehaviour here.
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component component in components.ToArray())
                if (component is MonoBehaviour behaviour && !behaviour.destroyed)
                    received |= EngineHost.Send(behaviour, methodName, value);
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go is null ? base.name : go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { go.SendMessage(methodName, value); }

        // Destroy of a component: OnDisable, OnDestroy, then it leaves its GameObject.
        internal void DestroyComponent()
        {
            // A Transform is passed over silently here, unlike Unity, which logs an error saying a
            // Transform can't be destroyed and that Destroy should be called on its GameObject.
            if (destroyed || this is Transform) return;
            if (this is MonoBehaviour behaviour)
            {
                behaviour.StopAllCoroutines();
                behaviour.dying = true;
                behaviour.Refresh();
                if (behaviour.awakened) EngineHost.Send(behaviour, "OnDestroy");
            }
            go.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        // OnEnable/OnDisable when it changes on an active object.
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour behaviour) behaviour.Refresh();
            }
        }

    }
}
