// A plain stand-in for Unity's UI, SceneManagement and Unity Ads: only what the game's scripts call. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Toggle : Component
    {
        public bool isOn;
    }

    public class Slider : Component
    {
        public SliderEvent onValueChanged = new SliderEvent();
        float v;

        // Its listeners are called when the value changes, as in Unity.
        public float value
        {
            get { return v; }
            set
            {
                if (v == value) return;
                v = value;
                foreach (Action<float> a in onValueChanged.listeners) a(value);
            }
        }

        public class SliderEvent
        {
            internal List<Action<float>> listeners = new List<Action<float>>();
            public void AddListener(Action<float> a) { listeners.Add(a); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // Nothing in this namespace is called by the scripts.
    public static class SceneManager { }
}

namespace UnityEngine.Advertisements
{
    // A plain ad service, ready at once: showing an ad prints a line saying so.
    public static class Advertisement
    {
        public static bool isInitialized { get { return true; } }
        public static bool IsReady() { return true; }
        public static void Show() { Console.WriteLine("[ad] an ad is shown"); }
    }
}
