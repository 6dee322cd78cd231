// Stand-in for Unity's UnityEngine: Object (the null rules of destroyed objects, Destroy, Instantiate, Find).
#pragma warning disable SYSLIB0050 // IsNotSerialized and IsSerializable: Unity's serialization rules
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;
        internal bool queued;

        public virtual string name { get { return _name; } set { _name = value; } }

        // A destroyed object compares equal to null and is false as a bool.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.destroyed, yNull = y is null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !(exists is null) && !exists.destroyed; }

        /// <summary>
        /// Equality here is by reference only, so a destroyed object is not Equals(null), unlike
        /// Unity, whose Equals follows the same null rules as ==.
        /// </summary>
        public override bool Equals(object other) { return base.Equals(other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // At the end of the frame (OnDisable, then OnDestroy).
        public static void Destroy(Object obj) { EngineHost.Destroy(obj); }

        public static void DestroyImmediate(Object obj)
        {
            EngineHost.DestroyNow(obj);
            EngineHost.Compact();
        }

        // Marks the root of the object's hierarchy: scene loads keep it.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            // A child's root is marked and kept without a word, unlike Unity, which logs a warning
            // that DontDestroyOnLoad only works for root GameObjects and keeps nothing.
            if (gameObject) gameObject.transform.root.gameObject.keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        // A GameObject (or a component's GameObject) is cloned with its children: new components, serialized fields
        // copied (references inside the copied hierarchy point to the copies), then Awake/OnEnable as for a new object.
        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                // A shallow copy, so lists and other reference fields are shared with the
                // original, unlike Unity, which gives the clone its own copy of the serialized
                // data.
                Object copy = (Object)original.MemberwiseClone();
                copy.queued = false;
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone;
            EngineHost.building++;
            try
            {
                clone = CloneTree(source, null, map);
                clone.name = source.name + "(Clone)";
                clone.transform.localPosition = source.transform.position;
                clone.transform.localRotation = source.transform.rotation;
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component && !(pair.Key is Transform))
                        CopyFields(pair.Key, pair.Value, map);
            }
            finally { EngineHost.building--; }
            clone.EnterScene();
            if (clone.activeInHierarchy) clone.Propagate(true);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name);
            clone.layer = source.layer;
            clone.activeFlag = source.activeFlag;
            map[source] = clone;
            map[source.transform] = clone.transform;
            if (parent != null) clone.transform.SetParent(parent, false);
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components)
            {
                if (component is Transform || component.destroyed) continue;
                Component copy = clone.AddComponent(component.GetType());
                if (component is Behaviour) ((Behaviour)copy).enabled = ((Behaviour)component).enabled;
                map[component] = copy;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, clone.transform, map);
            return clone;
        }

        // Unity's serialized fields: public or [SerializeField], and every field of the stand-ins (whose real
        // counterparts serialize their state); never events, readonly or [NonSerialized] fields.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type type = from.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(object); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!field.IsInitOnly && !field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType)
                        && (field.IsPublic || field.IsDefined(typeof(SerializeField), false) || type.Assembly == typeof(Object).Assembly))
                        field.SetValue(to, CopyValue(field.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            object known;
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (map.TryGetValue(value, out known)) return known;
            Type type = value.GetType();
            if (value is Array array && array.Rank == 1)
            {
                Array copy = (Array)array.Clone();
                map[value] = copy;
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value is Object || value is IEnumerable || !type.IsSerializable || type.Assembly == typeof(object).Assembly) return value;
            object nested = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            map[value] = nested;
            CopyFields(value, nested, map);
            return nested;
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        // Components of active GameObjects in the scene.
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject gameObject in EngineHost.objects)
                if (gameObject.activeInHierarchy)
                    foreach (Component component in gameObject.components)
                        if (type.IsInstanceOfType(component) && !component.destroyed) found.Add(component);
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), found => (T)found); }
    }
}
