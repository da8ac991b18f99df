// Stand-in for the Unity player's loop, the host's side of the UnityEngine stand-in:
// scenes registered by name, a frame loop at 60 frames a second in simulated time, and the finger.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        public const int FrameRate = 60;
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static string scene;
        internal static string next;
        static int frame;

        public static double time => (double)frame / FrameRate;

        // Destroys what is not kept across loads and builds the named scene
        public static void Load(string name)
        {
            foreach (GameObject go in objects.Where(o => !o.kept).ToList())
                Object.Destroy(go);
            scene = name;
            scenes[name]();
        }

        // An object outside the scene, as a prefab is
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            objects.Remove(go);
            return go;
        }

        public static void Frame()
        {
            frame++;
            List<MonoBehaviour> live = objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started && !b.destroyed))
            {
                b.started = true;
                b.Call("Start");
            }
            foreach (MonoBehaviour b in live.Where(b => !b.destroyed))
                b.Call("Update");
            foreach (MonoBehaviour b in live.Where(b => !b.destroyed))
                b.StepRoutines();
            Input.down = Input.up = false;
            if (next != null)
            {
                string name = next;
                next = null;
                Load(name);
            }
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * FrameRate); i++)
                Frame();
        }

        // A finger: pressed, moved and lifted, a frame each
        public static void Press(Vector2 position)
        {
            Input.mousePosition = position;
            Input.down = true;
            Frame();
        }

        public static void Move(Vector2 position)
        {
            Input.mousePosition = position;
            Frame();
        }

        public static void Release()
        {
            Input.up = true;
            Frame();
        }

        // A new run: no objects, no time, empty prefs
        public static void Reset()
        {
            objects.ToList().ForEach(Object.Destroy);
            frame = 0;
            next = null;
            PlayerPrefs.Open(null);
            Advertisements.Advertisement.isInitialized = false;
            GoogleMobileAds.Api.RewardedAd.watchedToEnd = true;
        }
    }
}
