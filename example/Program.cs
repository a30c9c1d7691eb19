using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part: holds the Menu and Arena scenes as the editor would, loads Menu, then plays
/// lines of "seconds token..." from standard input and prints what is on screen after each.
/// </summary>
static class Program
{
    static T Make<T>(string name, float x = 0, float y = 0, float z = 0) where T : Component
    {
        var gameObject = new GameObject(name);
        gameObject.transform.position = new Vector3(x, y, z);
        return gameObject.AddComponent<T>();
    }

    static void Menu()
    {
        Make<Camera>("Main Camera", 0, 0, -10).gameObject.tag = "MainCamera";
        Make<MenuFunctions>("EventSystem");
        foreach (string label in new[] { "Play", "Quit" })
        {
            Text text = Make<Text>(label, 0, label == "Play" ? 2 : -2);
            text.text = label;
            text.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4, 1);
            text.gameObject.AddComponent<TextHighlight>();
        }
        Make<Float>("Cube", 6).gameObject.AddComponent<Rotate>();
    }

    static void Arena()
    {
        Camera camera = Make<Camera>("Main Camera", 0, 0, -15);
        camera.gameObject.tag = "MainCamera";
        camera.gameObject.AddComponent<CameraController>();
        Make<CursorController>("Cursor");
        Make<Spawner>("Spawner");
        Make<ScoreKeeper>("ScoreKeeper");
        for (int i = 1; i <= 4; i++)
        {
            Make<Text>("Player" + i + "Score").text = "Player " + i + ": 0";
        }
        Make<Text>("WinnerText").transform.localScale = Vector3.zero;
        Make<MenuFunctions>("EventSystem");
        Text panel = Make<Text>("PausePanel");
        panel.text = "Paused";
        panel.gameObject.AddComponent<GameMenuPanel>();
        panel.transform.localScale = Vector3.zero;
        MusicController music = Make<AudioSource>("Music").gameObject.AddComponent<MusicController>();
        music.blockPrefab = Make<SpriteRenderer>("Block", 0, 0, 10).gameObject;
        music.musicClips = Enumerable.Range(1, 3).Select(i => AudioClip.Create("Song" + i, 8000 * 30, 1, 8000, false)).ToArray();
        BoxCollider2D ground = Make<BoxCollider2D>("Ground", 0, -5);
        ground.size = new Vector2(40, 1);
        ground.gameObject.tag = "Obstacle";
    }

    static void Main()
    {
        Host.RegisterScene("Menu", 0, Menu);
        Host.RegisterScene("Arena", 1, Arena);
        SceneManager.LoadScene("Menu");
        Host.RunFrames(1);
        var held = new List<string>();
        string line;
        while (Application.isPlaying && (line = System.Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            foreach (string[] token in words.Skip(1).Select(w => w.Split('=')))
            {
                MenuFunctions buttons = Object.FindObjectOfType<MenuFunctions>();
                if (token[0] == "mouse")
                {
                    float[] xy = token[1].Split(',').Select(Number).ToArray();
                    Host.SetMouse(xy[0], xy[1]);
                }
                else if (token[0] == "LoadArena")
                {
                    buttons.LoadArena();
                }
                else if (token[0] == "LoadMenu")
                {
                    buttons.LoadMenu();
                }
                else if (token[0] == "QuitGame")
                {
                    buttons.QuitGame();
                }
                else
                {
                    Host.SetInput(token[0], token.Length > 1 ? Number(token[1]) : 1);
                    held.Add(token[0]);
                }
            }
            Host.RunFrames((int)System.Math.Round(Number(words[0]) * 60));
            held.ForEach(name => Host.SetInput(name, 0));
            held.Clear();

            System.Console.WriteLine($"{Time.time:F2}s {SceneManager.GetActiveScene().name}: {line}");
            foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
            {
                System.Console.WriteLine($"  {player.name} {player.transform.position}");
            }
            IEnumerable<Text> shown = GameObject.FindGameObjectsWithTag("Untagged").Select(o => o.GetComponent<Text>())
                .Where(t => t != null && t.transform.localScale.x != 0);
            System.Console.WriteLine("  " + string.Join(" | ", shown.Select(t => t.text)));
        }
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}
