// A plain stand-in for Unity: the scene, its frames, coroutines and Destroy. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // What Unity's player does with a scene: the host lays it out, then runs it frame by frame.
    public static class Engine
    {
        public static List<GameObject> scene = new List<GameObject>();
        public static bool running = true;
        static List<KeyValuePair<IEnumerator, float>> coroutines = new List<KeyValuePair<IEnumerator, float>>();
        static List<KeyValuePair<GameObject, float>> toDestroy = new List<KeyValuePair<GameObject, float>>();

        public static void Reset()
        {
            scene.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            running = true;
            Time.time = 0;
            Time.timeScale = 1;
            Input.keys.Clear();
            Input.touches.Clear();
            PlayerPrefs.Load();
        }

        // Every active object of the scene, parents before children.
        public static IEnumerable<GameObject> Active()
        {
            return scene.ToList().SelectMany(Active);
        }

        static IEnumerable<GameObject> Active(GameObject g)
        {
            if (!g.activeSelf) return Enumerable.Empty<GameObject>();
            return new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Active(c.gameObject)));
        }

        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> behaviours = Active().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                // A coroutine returned by Start takes its first step only after this frame's
                // Updates; Unity runs a coroutine's first step at once, inside Start.
                if (Call(b, "Start") is IEnumerator e)
                    coroutines.Add(new KeyValuePair<IEnumerator, float>(e, 0));
            }
            // Behaviours have no enabled flag here and Awake is never called, unlike Unity.
            foreach (MonoBehaviour b in behaviours)
                if (b.gameObject.activeInHierarchy) Call(b, "Update");
            foreach (var c in coroutines.ToList().Where(c => c.Value <= Time.time))
            {
                coroutines.Remove(c);
                if (c.Key.MoveNext())
                    coroutines.Add(new KeyValuePair<IEnumerator, float>(c.Key, Time.time + ((c.Key.Current as WaitForSeconds)?.seconds ?? 0)));
            }
            foreach (AudioSource s in Active().SelectMany(g => g.components.OfType<AudioSource>()))
                s.Tick(seconds);
            foreach (var d in toDestroy.ToList().Where(d => d.Value <= Time.time))
            {
                toDestroy.Remove(d);
                Remove(d.Key);
            }
        }

        // Calls a script's message; what it throws is printed and the frame goes on, as in Unity.
        static object Call(MonoBehaviour b, string message)
        {
            MethodInfo m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                return m?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return null;
            }
        }

        internal static void Destroy(GameObject g, float seconds)
        {
            if (seconds > 0) toDestroy.Add(new KeyValuePair<GameObject, float>(g, Time.time + seconds));
            else Remove(g);
        }

        static void Remove(GameObject g)
        {
            scene.Remove(g);
            g.transform.parent?.children.Remove(g.transform);
        }
    }

    public static class Time
    {
        public static float deltaTime, time, timeScale = 1;
    }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Application
    {
        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.running = false;
        }
    }
}
