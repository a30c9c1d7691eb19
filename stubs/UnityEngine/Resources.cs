// A stand-in for the Unity engine: loading the game's resources by name from the Resources folder
// beside the program: 16-bit PCM .wav clips, and prefabs as plain text, one object a line, two
// spaces of indent per level for children: "Name [#Tag]: Component Component ...".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (!loaded.TryGetValue(path, out Object asset))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                // Only .wav and .prefab files are found, and other names give null, where Unity
                // loads any imported asset type.
                asset = File.Exists(file + ".wav") ? LoadClip(file + ".wav") : File.Exists(file + ".prefab") ? LoadPrefab(file + ".prefab") : null;
                loaded[path] = asset;
            }
            return asset;
        }

        static AudioClip LoadClip(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            int channels = 1, frequency = 44100;
            for (int at = 12; at + 8 <= bytes.Length; at += 8 + BitConverter.ToInt32(bytes, at + 4))
            {
                string chunk = Encoding.ASCII.GetString(bytes, at, 4);
                if (chunk == "fmt ")
                {
                    channels = BitConverter.ToInt16(bytes, at + 10);
                    frequency = BitConverter.ToInt32(bytes, at + 12);
                }
                else if (chunk == "data")
                {
                    // Every sample is read as 16-bit PCM whatever the format chunk's
                    // bits-per-sample says, unlike Unity's importer.
                    float[] data = new float[BitConverter.ToInt32(bytes, at + 4) / 2];
                    for (int i = 0; i < data.Length; i++)
                    {
                        data[i] = BitConverter.ToInt16(bytes, at + 8 + 2 * i) / 32768f;
                    }
                    AudioClip clip = AudioClip.Create(Path.GetFileNameWithoutExtension(file), data.Length / channels, channels, frequency, false);
                    clip.SetData(data, 0);
                    return clip;
                }
            }
            return null;
        }

        static GameObject LoadPrefab(string file)
        {
            var parents = new List<Transform>();
            foreach (string line in File.ReadAllLines(file).Where(l => l.Trim() != ""))
            {
                int depth = (line.Length - line.TrimStart().Length) / 2;
                string[] parts = line.Trim().Split(':');
                string[] nameAndTag = parts[0].Split('#');
                var gameObject = new GameObject(nameAndTag[0].Trim(), false);
                if (nameAndTag.Length > 1)
                {
                    gameObject.tag = nameAndTag[1].Trim();
                }
                foreach (string component in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    gameObject.Add(Type.GetType(component + ", Assembly-CSharp") ?? Type.GetType("UnityEngine." + component));
                }
                parents.RemoveRange(depth, parents.Count - depth);
                gameObject.transform.SetParent(depth > 0 ? parents[depth - 1] : null);
                parents.Add(gameObject.transform);
            }
            return parents[0].gameObject;
        }
    }
}
