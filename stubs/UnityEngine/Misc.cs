// Stand-in for the Unity engine: lights, audio state, particles, screen, application paths, resources, logging and materials.
using System;
using System.IO;

namespace UnityEngine
{
    public class Light : Behaviour
    {
    }

    // Plays no sound: it keeps whether it is playing, and its volume and pitch.
    public class AudioSource : Behaviour
    {
        private bool playing;
        private float vol = 1f;

        public bool isPlaying => playing;
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;

        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class ParticleSystem : Component
    {
        private float rateOverTime = 10f;

        public EmissionModule emission => new EmissionModule(this);

        // A handle onto its system, as in Unity: setting through a copy sets the system.
        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public float rateOverTime
            {
                get => system.rateOverTime;
                set => system.rateOverTime = value;
            }
        }
    }

    public static class Screen
    {
        public static bool fullScreen { get; set; }
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "IcePlain");
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public static class Resources
    {
        // Reads Resources/<path>.txt beside the program; null when there is none.
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (!File.Exists(file))
                return null;
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
        }

        public static void UnloadUnusedAssets()
        {
        }
    }

    public static class Debug
    {
        public static void LogError(object message) => Console.Error.WriteLine(message);

        public static void Assert(bool condition)
        {
            if (!condition)
                LogError("Assertion failed");
        }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        private Material mat;

        public Material material
        {
            get => mat ??= new Material();
            set => mat = value;
        }
    }
}
