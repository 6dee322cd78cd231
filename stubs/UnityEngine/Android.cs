// Stand-in for Unity's UnityEngine: the Android Java bridge, handing each call to the AndroidPlugin registered for the Java class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class JavaClassAttribute : Attribute
    {
        public string Name { get; private set; }

        public JavaClassAttribute(string name) { Name = name; }
    }

    // The Java side of a plugin. One instance per world for each [JavaClass] type in the Stubs assembly.
    public abstract class AndroidPlugin
    {
        static Dictionary<string, AndroidPlugin> _instances = new Dictionary<string, AndroidPlugin>();

        static AndroidPlugin() { EngineHost.Resetting += () => _instances.Clear(); }

        public virtual object CallStatic(string method, object[] args) { return null; }
        public virtual object Call(string method, object[] args) { return null; }

        // The world's instance registered under a Java class name.
        public static AndroidPlugin ForClass(string javaClassName)
        {
            AndroidPlugin plugin;
            if (_instances.TryGetValue(javaClassName, out plugin))
                return plugin;
            Type type = typeof(AndroidPlugin).Assembly.GetTypes().FirstOrDefault(t =>
                typeof(AndroidPlugin).IsAssignableFrom(t) && !t.IsAbstract &&
                t.GetCustomAttribute<JavaClassAttribute>() != null && t.GetCustomAttribute<JavaClassAttribute>().Name == javaClassName);
            if (type == null)
                throw new Exception("java.lang.ClassNotFoundException: " + javaClassName);
            plugin = (AndroidPlugin)Activator.CreateInstance(type, true);
            _instances[javaClassName] = plugin;
            return plugin;
        }

        // The world's instance of a plugin type, for tests and other plugins.
        public static T Instance<T>() where T : AndroidPlugin
        {
            return (T)ForClass(typeof(T).GetCustomAttribute<JavaClassAttribute>().Name);
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        // Static calls go to the class's plugin, instance calls to the object's plugin.
        internal AndroidPlugin ClassPlugin;
        internal AndroidPlugin Plugin;

        internal AndroidJavaObject(AndroidPlugin plugin) { ClassPlugin = plugin; Plugin = plugin; }

        protected AndroidJavaObject(string className, bool isClass)
        {
            ClassPlugin = AndroidPlugin.ForClass(className);
            Plugin = ClassPlugin;
        }

        // AndroidJavaObject arguments reach the plugin as their AndroidPlugin.
        static object[] Unwrap(object[] args)
        {
            return args.Select(a => a is AndroidJavaObject ? ((AndroidJavaObject)a).Plugin : a).ToArray();
        }

        static T Convert<T>(object value)
        {
            if (value == null)
                return default(T);
            if (value is AndroidPlugin && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject((AndroidPlugin)value);
            if (value is T)
                return (T)value;
            return (T)System.Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        public void Call(string methodName, params object[] args) { Plugin.Call(methodName, Unwrap(args)); }
        public T Call<T>(string methodName, params object[] args) { return Convert<T>(Plugin.Call(methodName, Unwrap(args))); }
        public void CallStatic(string methodName, params object[] args) { ClassPlugin.CallStatic(methodName, Unwrap(args)); }
        public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(ClassPlugin.CallStatic(methodName, Unwrap(args))); }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }

    // How a plugin answers the game: delivered at the start of the next frame.
    public static class UnityPlayer
    {
        public static void UnitySendMessage(string objectName, string method, string message)
        {
            EngineHost.Post(() =>
            {
                GameObject target = GameObject.Find(objectName);
                if (target == null)
                    Debug.LogWarning("UnitySendMessage: no GameObject named " + objectName);
                else
                    target.SendMessage(method, message);
            });
        }
    }
}
