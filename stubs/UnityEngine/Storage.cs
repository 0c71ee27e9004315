// A plain stand-in for Unity: PlayerPrefs in a file, and a sound device that keeps its state and plays nothing. Not Unity's code.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    // Kept in PlayerPrefs.txt in the working folder, one "key<TAB>value" a line.
    public static class PlayerPrefs
    {
        const string file = "PlayerPrefs.txt";
        static Dictionary<string, string> values = new Dictionary<string, string>();

        internal static void Load()
        {
            values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }

        public static int GetInt(string key, int defaultValue)
        {
            return values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return values.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetInt(string key, int value) { values[key] = value.ToString(); }
        public static void SetFloat(string key, float value) { values[key] = value.ToString(CultureInfo.InvariantCulture); }

        public static void Save()
        {
            File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    // A blank clip one second long.
    public class AudioClip : Object
    {
        public float length = 1;
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1, time;
        public bool mute, loop;
        public List<AudioClip> played = new List<AudioClip>();
        bool playing, paused;
        float oneShot;

        public bool isPlaying { get { return playing || oneShot > 0; } }

        public void Play()
        {
            playing = true;
            paused = false;
            played.Add(clip);
        }

        public void PlayOneShot(AudioClip c)
        {
            oneShot = c.length;
            played.Add(c);
        }

        public void Pause()
        {
            paused = playing;
            playing = false;
        }

        public void UnPause()
        {
            playing = playing || paused;
            paused = false;
        }

        internal void Tick(float seconds)
        {
            oneShot -= seconds;
            if (!playing) return;
            time += seconds;
            // With loop on, time here grows past the clip's length; Unity's time wraps back to the
            // start of the clip.
            if (!loop && time >= clip.length)
            {
                playing = false;
                time = 0;
            }
        }
    }
}
