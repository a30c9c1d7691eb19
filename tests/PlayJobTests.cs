/*
 * Xunit tests that play rounds with the game's Player and AI prefabs, loaded through Resources and
 * set on boxes tagged Obstacle, checking jumps, rolls, dashes, colours, AI moves, hits,
 * knock-outs, spawning, text highlighting and the example wheel. Each test starts from the
 * constructor's camera with CameraController and a Cursor object at x = 10. Inputs are held with
 * Host.SetInput for counted frames, at 60 a second.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayJobTests : SceneTest
{
    readonly Camera camera;

    public PlayJobTests()
    {
        camera = MakeCamera();
        camera.gameObject.AddComponent<CameraController>();
        Make<Transform>("Cursor", 10);
    }

    /// <summary>
    /// The AI prefab gets its number on AIController, and any other prefab name is taken to carry
    /// PlayerController.
    /// </summary>
    static GameObject Spawn(string prefab, int number, float x, float y)
    {
        var player = (GameObject)Object.Instantiate(Resources.Load(prefab), new Vector3(x, y, 0), Quaternion.identity);
        if (prefab == "AI")
        {
            player.GetComponent<AIController>().playerNumber = number;
        }
        else
        {
            player.GetComponent<PlayerController>().playerNumber = number;
        }
        return player;
    }

    /// <summary>
    /// A box with no Rigidbody2D, so it never moves and only dynamic bodies are pushed off it.
    /// </summary>
    static void Ground(float y, float width = 40, float x = 0)
    {
        BoxCollider2D ground = Make<BoxCollider2D>("Ground", x, y);
        ground.size = new Vector2(width, 1);
        ground.gameObject.tag = "Obstacle";
    }

    /// <summary>
    /// Untagged objects by name prefix, used to find the Hit and Explosion sound objects.
    /// </summary>
    static GameObject[] Named(string prefix) =>
        GameObject.FindGameObjectsWithTag("Untagged").Where(o => o.name.StartsWith(prefix)).ToArray();

    [Fact]
    public void HumanPlayerJumpsOnceInTheAirRollsAndDashesAtTheCursor()
    {
        Ground(-1);
        // The cursor far right makes the dash heading (1, 0).
        GameObject.Find("Cursor").transform.position = new Vector3(30, 0, 0);
        GameObject player = Spawn("Player", 1, 0, 2);
        var body = player.GetComponent<Rigidbody2D>();
        Host.RunFrames(1);
        Assert.Equal(Color.cyan, player.GetComponent<SpriteRenderer>().color);
        Assert.Equal(Color.cyan, player.transform.GetChild(0).GetComponent<SpriteRenderer>().color);
        Assert.Equal(Color.cyan, player.GetComponent<ParticleSystem>().main.startColor.color);

        Press("Player1Jump");
        Assert.Equal(10, body.velocity.y, 4);
        Host.RunFrames(20);
        float rising = body.velocity.y;
        Press("Player1Jump");
        // After 20 frames the rise is about 10 − 9.81 × 20/60 ≈ 6.7. A press in the air must not
        // restore 10, so one more frame of gravity leaves it lower.
        Assert.True(body.velocity.y < rising);
        Host.RunFrames(120);
        Assert.Equal(0, player.transform.position.y, 1);
        Assert.NotEqual(0, camera.transform.position.y);
        Press("Player1Jump");
        Assert.Equal(10, body.velocity.y, 4);
        Host.RunFrames(120);

        Host.SetInput("Player1Horizontal", 1);
        Host.RunFrames(60);
        // The spin must lie between −800 − 57.3 (one radian in degrees) and −800.
        Assert.InRange(body.angularVelocity, -800 - 57.3f, -800);
        Assert.True(body.velocity.x > 4);
        Host.SetInput("Player1Horizontal", 0);

        Host.SetInput("Player1Dash", 1);
        Host.RunFrames(60);
        var source = player.GetComponent<AudioSource>();
        // A second of holding dash gives pitch × 50 near 60, so pitch ≈ 1.2, with volume a sixth
        // of that.
        Assert.InRange(source.pitch * 50, 59.9f, 60.4f);
        Assert.Equal(source.pitch / 6, source.volume, 4);
        Vector2 heading = player.transform.GetChild(0).position - player.transform.position;
        Host.SetInput("Player1Dash", 0);
        Host.RunFrames(1);
        Assert.Equal(1, heading.x, 2);
        // On release the velocity is heading × pitch × 50 and drag is 5. Drag is 0 again after 31
        // frames.
        Assert.Equal((heading * source.pitch * 50).ToString(), body.velocity.ToString());
        Assert.Equal(5, body.drag);
        Host.RunFrames(31);
        Assert.Equal(0, body.drag);
    }

    static void Press(string button)
    {
        Host.SetInput(button, 1);
        Host.RunFrames(1);
        Host.SetInput(button, 0);
    }

    [Fact]
    public void OtherNumbersPickTheirColourAndStickOrDestroyThePlayer()
    {
        GameObject second = Spawn("Player", 2, 5, 0);
        Host.RunFrames(1);
        Transform pointer = second.transform.GetChild(0);
        Assert.Equal(Color.red, second.GetComponent<SpriteRenderer>().color);
        Assert.Equal(0, pointer.localScale.x);
        Host.SetInput("Player2HorizontalDirection", 1);
        Host.RunFrames(1);
        Assert.Equal(0.5f, pointer.localScale.x);
        Assert.Equal(1, (pointer.position - second.transform.position).magnitude, 3);

        var errors = new StringWriter();
        // Standard error is captured to read the message for number 5, then pointed back at the
        // real stream.
        System.Console.SetError(errors);
        GameObject invalid = Spawn("Player", 5, -5, 0);
        Host.RunFrames(1);
        System.Console.SetError(new StreamWriter(System.Console.OpenStandardError()) { AutoFlush = true });
        Assert.Contains("Cannot create player; invalid player number", errors.ToString());
        Assert.True(invalid == null);
    }

    [Fact]
    public void AIChasesAndDashesAtTheNearestPlayer()
    {
        Ground(-1);
        GameObject ai = Spawn("AI", 2, -5, 0);
        Spawn("Player", 1, 8, 0);
        var body = ai.GetComponent<Rigidbody2D>();
        float fastest = 0;
        // The loop runs up to six seconds and stops at the first frame with non-zero drag, when
        // the dash starts. The AI starts left of the player, so it rolls right with negative spin.
        for (int i = 0; i < 360 && body.drag == 0; i++)
        {
            Host.RunFrames(1);
            fastest = System.Math.Max(fastest, body.velocity.x);
        }
        Assert.Equal(Color.red, ai.GetComponent<SpriteRenderer>().color);
        Assert.True(body.angularVelocity < 0);
        Assert.Equal(5, body.drag);
        Assert.True(fastest > 40);
    }

    [Fact]
    public void AIFarOutDashesHomeAndJumpsFromBelowOnceASecond()
    {
        Ground(-1, 80);
        Ground(-9, 20, -20);
        GameObject far = Spawn("AI", 2, 20, 0);
        GameObject low = Spawn("AI", 3, -20, -8);
        Spawn("Player", 1, 24, 0);
        Host.RunFrames(1);
        // The far AI moves left at about 50 in its first frame, though a player stands close at x
        // = 24.
        Assert.InRange(far.GetComponent<Rigidbody2D>().velocity.x, -50.5f, -49.5f);

        // Where is lazy, so ToList runs the 200 frames in order. Each index kept is a frame where
        // the low AI, on the lower ground, has the jump speed 10.
        var jumps = Enumerable.Range(1, 200).Where(i =>
        {
            Host.RunFrames(1);
            return System.Math.Abs(low.GetComponent<Rigidbody2D>().velocity.y - 10) < 1e-4;
        }).ToList();
        Assert.True(jumps.Count >= 2);
        // At 60 frames a second, a first jump no sooner than frame 59 and gaps of at least 59 mean
        // about one jump a second at most.
        Assert.True(jumps[0] >= 59);
        Assert.True(jumps.Zip(jumps.Skip(1), (a, b) => b - a).All(gap => gap >= 59));
    }

    [Fact]
    public void HitsPushAndMarkTheHitterAndKnockOutsScoreRespawnAndVanish()
    {
        Make<Text>("Player1Score");
        ScoreKeeper keeper = Make<ScoreKeeper>("ScoreKeeper");
        Spawner spawner = Make<Spawner>("Spawner");
        // With both counts at 0, only the three players placed by hand are in play.
        spawner.playerCount = 0;
        spawner.AICount = 0;
        Ground(-1);
        GameObject hitter = Spawn("Player", 1, -3, 0);
        GameObject hit = Spawn("Player", 2, 0, 0);
        GameObject self = Spawn("Player", 3, 0, -30);
        Host.RunFrames(20);
        Assert.Equal(Vector3.zero, self.transform.localScale);
        Assert.Equal(0, keeper.playerScores.Sum());
        Transform sparks = hit.transform.GetChild(2);
        Assert.True(sparks.GetComponent<ParticleSystem>().isPlaying);
        // The ground's top edge is −1 + 0.5, where the hit player's sparks play.
        Assert.Equal(-0.5f, sparks.position.y, 2);

        hitter.GetComponent<Rigidbody2D>().velocity = new Vector2(10, 0);
        // This waits up to 30 frames until the hit player records an x velocity of at least 1.
        for (int i = 0; i < 30 && hit.GetComponent<PlayerEffects>().oldVelocityVector.x < 1; i++)
        {
            Host.RunFrames(1);
        }
        Assert.True(hit.GetComponent<Rigidbody2D>().velocity.x > 5);
        Transform gibs = hitter.transform.GetChild(1);
        Assert.Equal(Color.cyan, gibs.GetComponent<ParticleSystem>().main.startColor.color);
        Assert.True(gibs.GetComponent<ParticleSystem>().isPlaying);
        Assert.Contains(Named("Hit"), sound => (sound.transform.position - hitter.transform.position).magnitude < 1);

        // At x = 70, player 2 is knocked out: player 1 scores, and the old body is retagged
        // Obstacle and shrunk.
        hit.transform.position = new Vector3(70, 0, 0);
        Host.RunFrames(1);
        Assert.Equal(1, keeper.playerScores[0]);
        Assert.Equal("Obstacle", hit.tag);
        Assert.Equal(Vector3.zero, hit.transform.localScale);
        Assert.Contains(Named("Explosion"), sound => sound.transform.position.x > 60);

        // A new player 2 exists after about five seconds, and the old object is destroyed a second
        // later.
        Host.RunFrames(301);
        Assert.Contains(GameObject.FindGameObjectsWithTag("Player"), p => p.GetComponent<PlayerController>().playerNumber == 2);
        Host.RunFrames(60);
        Assert.True(hit == null);
    }

    [Fact]
    public void SpawnerMakesHumansThenAIsAfterASecond()
    {
        Make<Spawner>("Spawner");
        Host.RunFrames(59);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Player"));
        Host.RunFrames(2);
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        // Where(c => c) relies on Unity's bool conversion to drop players without that controller.
        Assert.Equal(new[] { 1 }, players.Select(p => p.GetComponent<PlayerController>()).Where(c => c).Select(c => c.playerNumber));
        Assert.Equal(new[] { 2, 3, 4 }, players.Select(p => p.GetComponent<AIController>()).Where(c => c).Select(c => c.playerNumber));
        Assert.All(players, p => Assert.InRange(p.transform.position.x, -10, 9));
        Host.RunFrames(10);
        Assert.True(camera.transform.position.y > 0.5f);
    }

    [Fact]
    public void TextGrowsUnderTheMouseAndShrinksBackWhenItLeaves()
    {
        camera.transform.position = new Vector3(0, 0, -10);
        Object.Destroy(camera.GetComponent<CameraController>());
        Transform text = Make<BoxCollider2D>("Play").transform;
        text.gameObject.AddComponent<TextHighlight>();
        Host.SetMouse(640, 360);
        // A second over the box grows the text toward 2, and two seconds away bring it back to 1.
        Host.RunFrames(60);
        Assert.InRange(text.localScale.x, 1.9f, 2);
        Host.SetMouse(0, 0);
        Host.RunFrames(120);
        Assert.InRange(text.localScale.x, 1, 1.001f);
    }

    [Fact]
    public void WheelSpinsWithTheArrowsAndSetsItsMotionAmount()
    {
        var renderer = Make<SpriteRenderer>("Motion");
        ExampleWheelController wheel = Make<Rigidbody>("Wheel").gameObject.AddComponent<ExampleWheelController>();
        wheel.acceleration = 50;
        wheel.motionVectorRenderer = renderer;
        int motion = Shader.PropertyToID("_MotionAmount");
        Host.SetInput("UpArrow", 1);
        Host.RunFrames(20);
        float spin = wheel.GetComponent<Rigidbody>().angularVelocity.x;
        // 50 × 20/60 ≈ 16.7 radians a second lies inside −24 to −10.
        Assert.InRange(spin, -24, -10);
        Assert.Equal(-spin / 100, renderer.material.GetFloat(motion), 4);
        Host.RunFrames(150);
        // Reaching −100 needs maxAngularVelocity raised above the stub's 7. The motion amount,
        // which −spin/100 would make 1, is held at 0.25.
        Assert.Equal(-100, wheel.GetComponent<Rigidbody>().angularVelocity.x, 3);
        Assert.Equal(0.25f, renderer.material.GetFloat(motion));
        Host.SetInput("UpArrow", 0);
        Host.SetInput("DownArrow", 1);
        Host.RunFrames(240);
        Assert.Equal(-0.25f, renderer.material.GetFloat(motion));
    }
}
