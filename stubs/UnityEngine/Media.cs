// A stand-in for the Unity engine: the camera, audio, particles, sprites, materials and shaders.
// Nothing is drawn or heard; each keeps the values the game sets and reads.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Component
    {
        public static Camera main =>
            Host.objects.Where(o => o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>A perspective projection with a vertical field of view of 60 degrees on a 1280 × 720 screen.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = position.z * MathF.Tan(MathF.PI / 6);
            float halfWidth = halfHeight * Host.ScreenWidth / Host.ScreenHeight;
            var local = new Vector3((position.x / Host.ScreenWidth * 2 - 1) * halfWidth, (position.y / Host.ScreenHeight * 2 - 1) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public enum FFTWindow
    {
        Rectangular = 0
    }

    public sealed class AudioClip : Object
    {
        internal float[] data;
        internal int channels;
        internal int frequency;

        public float length => data.Length / channels / (float)frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, data = new float[lengthSamples * channels], channels = channels, frequency = frequency };

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, this.data, offsetSamples * channels, data.Length);
            return true;
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    public sealed class AudioSource : Component
    {
        float playTime;
        bool playing;

        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public AudioClip clip { get; set; }

        public void Play()
        {
            playTime = 0;
            playing = clip != null;
        }

        internal void Advance()
        {
            playTime += Time.unscaledDeltaTime * pitch;
            playing &= playTime < clip?.length;
        }

        /// <summary>
        /// Each bin k holds the amplitude of frequency k × rate / (2 × length) in the last 2 × length
        /// samples before the play position; all zeros when nothing plays.
        /// </summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            Array.Clear(samples);
            if (!playing)
            {
                return;
            }
            int bins = samples.Length, count = 2 * bins, end = (int)(playTime * clip.frequency);
            var re = new double[bins];
            var im = new double[bins];
            for (int j = 0; j < count; j++)
            {
                int index = end - count + j;
                float x = index < 0 || index * clip.channels >= clip.data.Length ? 0 : clip.data[index * clip.channels + channel];
                for (int k = 0; k < bins && x != 0; k++)
                {
                    double angle = 2 * Math.PI * (k * j % count) / count;
                    re[k] += x * Math.Cos(angle);
                    im[k] -= x * Math.Sin(angle);
                }
            }
            for (int k = 0; k < bins; k++)
            {
                samples[k] = (float)(2 * Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / count);
            }
        }
    }

    public sealed class ParticleSystem : Component
    {
        MinMaxGradient startColor;
        MinMaxCurve startSpeed;
        MinMaxCurve rateOverTime;

        public bool isPlaying { get; private set; }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => isPlaying = true;

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
            public MinMaxCurve startSpeed { get => system.startSpeed; set => system.startSpeed = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rateOverTime { get => system.rateOverTime; set => system.rateOverTime = value; }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
        }
    }

    public class Renderer : Component
    {
        Material ownMaterial;

        public Material material => ownMaterial ??= new Material(Shader.Find("Standard"));
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = new Color(1, 1, 1);
    }

    public sealed class Material : Object
    {
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public Material(Shader shader)
        {
            name = shader.name;
        }

        public void SetFloat(int nameID, float value) => floats[nameID] = value;

        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out float value) ? value : 0;
    }

    /// <summary>Only the stand-in renderer's built-in shaders are found.</summary>
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static Shader Find(string name) => name == "Standard" || name == "Sprites/Default" ? new Shader { name = name } : null;

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
            {
                ids[name] = id = ids.Count + 1;
            }
            return id;
        }
    }
}
