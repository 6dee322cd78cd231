using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // One launch of the game: the test body runs in its own copy of the game's assemblies, so every static
    // starts fresh as in a new process; the body gets the persistent data folder (new for each test unless given).
    public static class Launch
    {
        static readonly string[] Fresh = { "Tests", "Assembly-CSharp", "Stubs", "Host" };

        class Context : AssemblyLoadContext
        {
            /// <summary>
            /// Collectible, so the Unload in Run can release this launch's copies.
            /// </summary>
            public Context() : base(true) { }

            protected override Assembly Load(AssemblyName name)
            {
                // Returning null lets the default context supply the assembly, so only the names
                // in Fresh get new statics per launch; every other assembly is shared by all
                // tests.
                return Fresh.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
            }
        }

        public static string NewDataPath()
        {
            // Gives a new folder name on each call; the folder is not created here.
            return Path.Combine(Path.GetTempPath(), "mymajesty-tests", Guid.NewGuid().ToString("N"));
        }

        public static void Run(Action<string> body, string dataPath = null)
        {
            var context = new Context();
            try
            {
                Assembly tests = context.LoadFromAssemblyPath(typeof(Launch).Assembly.Location);
                // The delegate's method belongs to the default copy of Tests; the same file loaded
                // again keeps its metadata tokens, so the token finds the matching method in the
                // fresh copy.
                MethodBase method = tests.ManifestModule.ResolveMethod(body.Method.MetadataToken);
                // A new instance is made, so nothing held by the delegate's own target reaches the
                // body; the body should work from its data path argument alone.
                object target = method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType, true);
                method.Invoke(target, new object[] { dataPath ?? NewDataPath() });
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the body's own exception with its stack trace, so xUnit reports the
                // failed assertion rather than the reflection wrapper.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                context.Unload();
            }
        }

        // Boots the game as host/ does and lets the main menu come up.
        public static void Start(string dataPath)
        {
            Host.Game.Start(dataPath);
            EngineHost.RunSeconds(3);
        }

        public static void Tap(string nameOrPath)
        {
            Assert.True(Host.Game.Touch(nameOrPath, TouchScript.Finger.Tap), "nothing takes a tap on " + nameOrPath);
        }

        public static void Wait(float seconds)
        {
            EngineHost.RunSeconds(seconds);
        }

        public static string Screen()
        {
            return Host.Game.Screen();
        }

        public static void Back()
        {
            Host.Game.Run("back");
        }

        public static bool Shown(string nameOrPath)
        {
            return Host.Game.FindAll(nameOrPath).Count > 0;
        }

        // The text / sprite of the one active object at that name or path.
        public static string Text(string nameOrPath)
        {
            return Host.Game.FindAll(nameOrPath).Single().GetComponent<TextLabel>().Text;
        }

        public static string Sprite(string nameOrPath)
        {
            return Host.Game.FindAll(nameOrPath).Single().GetComponent<tk2dBaseSprite>().SpriteName;
        }

        // Help.Random is unseeded: tests fix its draws (which question a faction asks, where the star hides, ...).
        public static void SetRandom(System.Random random)
        {
            // Reaches the Help that the calling code sees, so call this from within a Run body.
            // The private field is looked up by name and must match Help.
            typeof(Help).GetField("_random", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, random);
        }

        // No exception escaped the game's code.
        public static void NoErrors()
        {
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
