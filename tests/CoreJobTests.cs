/*
 * Xunit tests that build tiny scenes from single components through SceneTest's Make, drive them
 * frame by frame with Host and check the game's scripts: score display, camera, cursor, music
 * blocks, pause and scene menus, simple motion scripts and the material cache. Most tests set an
 * input or call a script method, run a counted number of frames, then assert on transforms, text,
 * Time.timeScale or scene state. The expected numbers take a frame to be 1/60 s.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CoreJobTests : SceneTest
{
    [Fact]
    public void ScoreShowsWithAPopAndFifteenWins()
    {
        Text score = Make<Text>("Player2Score");
        Text winner = Make<Text>("WinnerText");
        winner.transform.localScale = Vector3.zero;
        ScoreKeeper keeper = Make<ScoreKeeper>("ScoreKeeper");
        Host.RunFrames(1);

        // The text must change at once, before any frame runs. The pop is then checked on scale:
        // above 1.5 within 5 frames, back near 1 after 85.
        keeper.UpdateScore(2, 1);
        Assert.Equal("Player 2: 1", score.text);
        Host.RunFrames(5);
        Assert.True(score.transform.localScale.x > 1.5f);
        Host.RunFrames(80);
        Assert.InRange(score.transform.localScale.x, 0.98f, 1);
        Assert.Equal(1f, Time.timeScale);

        // 1 + 14 reaches the fifteen of the test's name. The winner text, hidden at scale 0 above,
        // is shown within one frame.
        keeper.UpdateScore(2, 14);
        Host.RunFrames(1);
        Assert.Equal("Player 2 Wins!", winner.text);
        Assert.Equal(1, winner.transform.localScale.x);
        // Time is put back to 1 by hand to show the won state sets 0.1 again on the next frame.
        Time.timeScale = 1;
        Host.RunFrames(1);
        Assert.Equal(0.1f, Time.timeScale);
    }

    [Fact]
    public void CameraEasesToThePlayersLeadAndShakesAndFollows()
    {
        CameraController controller = MakeCamera().gameObject.AddComponent<CameraController>();
        Rigidbody2D moving = Make<Rigidbody2D>("A", 4);
        Rigidbody2D still = Make<Rigidbody2D>("B", -1);
        foreach (Rigidbody2D body in new[] { moving, still })
        {
            body.isKinematic = true;
            body.gameObject.tag = "Player";
        }
        moving.velocity = new Vector2(6, 0);
        Host.RunFrames(1);
        // 3 × 5/60 = 0.25, one frame of easing at rate 5 across a gap of 3. The settling check
        // below uses the same 5/60 per frame.
        Assert.Equal(3 * 5 / 60f, controller.transform.position.x, 4);
        Assert.Equal(-15, controller.transform.position.z);

        Object.Destroy(moving.gameObject);
        Object.Destroy(still.gameObject);
        Host.RunFrames(1);
        controller.UpdatePlayerList();
        controller.StartCoroutine(controller.CameraShake(1));
        Host.RunFrames(1);
        Assert.NotEqual(0, controller.transform.position.y);
        Host.RunFrames(70);
        Vector3 settling = controller.transform.position;
        Host.RunFrames(1);
        // After the shake's frames, y decays toward 0 by 5/60 of itself each frame.
        Assert.Equal(settling.y * (1 - 5 / 60f), controller.transform.position.y, 5);

        GameObject target = Make<Transform>("Target", 10, 5).gameObject;
        controller.StartCoroutine(controller.FollowObject(target, 0.5f));
        Host.RunFrames(30);
        Assert.Equal(10, controller.transform.position.x, 3);
        Assert.Equal(5, controller.transform.position.y, 3);
    }

    [Fact]
    public void CursorFollowsTheMouseOnThePlaneZeroZ()
    {
        MakeCamera(-10);
        Transform cursor = Make<CursorController>("Cursor").transform;
        Host.SetMouse(1280, 720);
        Host.RunFrames(1);
        // The cursor plane is 10 units from the camera. tan(π/6) gives a half-height of about 5.77
        // for the 60-degree view assumed here, and 1280/720 widens that to about 10.26, so the
        // mouse lands at the view's top right.
        float halfHeight = 10 * System.MathF.Tan(System.MathF.PI / 6);
        Assert.Equal(halfHeight * 1280 / 720, cursor.position.x, 3);
        Assert.Equal(halfHeight, cursor.position.y, 3);
        Assert.Equal(0, cursor.position.z, 3);
    }

    [Fact]
    public void MusicBlocksFollowTheSpectrumOfTheTone()
    {
        AudioClip tone = AudioClip.Create("Tone", 44100, 1, 44100, false);
        // 20 cycles every 512 samples put the tone's energy in bin 20 of a 512-sample spectrum, so
        // block 20 stands tall and block 40 stays flat.
        tone.SetData(Enumerable.Range(0, 44100).Select(i => 0.02f * System.MathF.Sin(2 * System.MathF.PI * 20 * i / 512)).ToArray(), 0);
        GameObject block = Make<SpriteRenderer>("Block").gameObject;
        block.tag = "Block";
        MusicController music = Make<AudioSource>("Music").gameObject.AddComponent<MusicController>();
        music.blockPrefab = block;
        music.musicClips = new[] { tone, tone, tone };
        Host.RunFrames(30);

        // The template block carries the tag too, so it is left out. The 150 copies span x −70 to
        // 70 and y −45 to 45.
        GameObject[] blocks = GameObject.FindGameObjectsWithTag("Block").Where(b => b != block).ToArray();
        Assert.Equal(150, blocks.Length);
        Assert.Equal("(-70.00, -45.00, 10.00)", blocks[0].transform.position.ToString());
        Assert.Equal("(70.00, 45.00, 10.00)", blocks[149].transform.position.ToString());
        Assert.Equal(10, blocks[20].transform.localScale.x, 3);
        Assert.Equal(0.5f, blocks[20].GetComponent<SpriteRenderer>().color.r, 3);
        Assert.Equal(0, blocks[40].transform.localScale.x, 3);
        Assert.Equal(0.3f, blocks[40].GetComponent<SpriteRenderer>().color.r, 3);
    }

    [Fact]
    public void CancelTogglesThePausePanel()
    {
        Make<MenuFunctions>("EventSystem");
        Transform panel = Make<GameMenuPanel>("Panel").transform;
        panel.localScale = Vector3.zero;
        // Cancel is held for three frames yet the panel opens only once, so the toggle acts on the
        // press. A release and a new press close it and restore time.
        Host.SetInput("Cancel", 1);
        Host.RunFrames(3);
        Assert.Equal(1, panel.localScale.x);
        Assert.Equal(0.1f, Time.timeScale);

        Host.SetInput("Cancel", 0);
        Host.RunFrames(1);
        Host.SetInput("Cancel", 1);
        Host.RunFrames(1);
        Assert.Equal(0, panel.localScale.x);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void MenuSwitchesScenesOpensPanelsAndQuits()
    {
        Host.RegisterScene("Menu", 0, () => Make<MenuFunctions>("EventSystem"));
        Host.RegisterScene("Arena", 1, () => Make<MenuFunctions>("EventSystem"));
        SceneManager.LoadScene("Menu");
        Host.RunFrames(1);
        MenuFunctions menu = Object.FindObjectOfType<MenuFunctions>();

        menu.LoadArena();
        Host.RunFrames(1);
        Assert.Equal("Arena", SceneManager.GetActiveScene().name);
        // A destroyed Unity object compares equal to null through its == operator.
        Assert.True(menu == null);
        menu = Object.FindObjectOfType<MenuFunctions>();
        Time.timeScale = 0.1f;
        menu.LoadMenu();
        Host.RunFrames(1);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1f, Time.timeScale);

        menu = Object.FindObjectOfType<MenuFunctions>();
        GameObject panel = new GameObject("Panel");
        menu.ClosePanel(panel);
        Assert.Equal(0, panel.transform.localScale.x);
        menu.OpenPanel(panel);
        Assert.Equal(1, panel.transform.localScale.x);

        // After QuitGame, Time.time must not advance over the next five frames.
        menu.QuitGame();
        float time = Time.time;
        Host.RunFrames(5);
        Assert.False(Application.isPlaying);
        Assert.Equal(time, Time.time);
    }

    [Fact]
    public void FloatSwingsAroundItsStart()
    {
        Transform cube = Make<Float>("Cube").transform;
        float min = 0, max = 0;
        for (int i = 0; i < 300; i++)
        {
            Host.RunFrames(1);
            min = System.Math.Min(min, cube.position.x);
            max = System.Math.Max(max, cube.position.x);
        }
        Assert.InRange(max, 4.5f, 5);
        Assert.InRange(min, -5, -4.5f);
    }

    [Fact]
    public void RotateSpinsAboutZAtItsSpeed()
    {
        Rotate rotate = Make<Rotate>("Cube");
        rotate.speed = 90;
        Host.RunFrames(60);
        Quaternion rotation = rotate.transform.rotation;
        // 60 frames at 90 degrees a second make a quarter turn about z, whose quaternion has z = w
        // = √0.5.
        Assert.Equal(System.MathF.Sqrt(0.5f), rotation.z, 3);
        Assert.Equal(System.MathF.Sqrt(0.5f), rotation.w, 3);
    }

    [Fact]
    public void MaterialFactoryCachesOnePerShaderAndDisposesThem()
    {
        var factory = new MaterialFactory();
        Material material = factory.Get("Sprites/Default");
        Assert.Same(material, factory.Get("Sprites/Default"));
        Assert.Equal("PostFX - Default", material.name);
        Assert.Equal(HideFlags.DontSave, material.hideFlags);
        // A missing shader throws on every call, so a failed lookup is not cached.
        Assert.Throws<System.ArgumentException>(() => factory.Get("Hidden/Missing"));
        Assert.Throws<System.ArgumentException>(() => factory.Get("Hidden/Missing"));

        factory.Dispose();
        // The disposed material is destroyed by the next frame, and a later Get builds a new one.
        Host.RunFrames(1);
        Assert.True(material == null);
        Assert.NotSame(material, factory.Get("Sprites/Default"));
    }
}
