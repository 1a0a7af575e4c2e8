/*
 * Runs the game through Host and checks the results by reading scene objects by name. The
 * constructor reloads the main scene before each test. Each test then passes scripts to Host.Play,
 * which steps the engine with the named inputs, and asserts on what changed. The private helpers
 * turn object names into positions, counter text, pointer angles, steam state and wave height.
 * Engine state is static, so the assembly attribute makes tests run one after another from a fresh
 * load.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine is static: the tests run one at a time, each from a freshly loaded "Main".
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// xUnit creates a new instance for every test, so this reload gives each test the same
    /// starting scene.
    /// </summary>
    public GameTests() { Host.Load(); }

    private static GameObject Find(string name) { return GameObject.Find(name); }
    private static Vector3 At(string name) { return Find(name).transform.position; }
    private static string Counter(string name) { return Find(name + " Counter").GetComponent<Text>().text; }
    /// <summary>
    /// localEulerAngles wraps into the range 0 to 360, so the pointer ranges asserted below are
    /// read on that wrapped scale.
    /// </summary>
    private static float Pointer(int n) { return Find("Pressure Pointer " + n).transform.localEulerAngles.z; }
    private static bool Steams(int n) { return Find("Foam Head " + n).transform.GetComponentInChildren<ParticleSystem>().isPlaying; }
    /// <summary>
    /// The highest vertex of the water mesh, used as one measure of wave height: 0 means the
    /// surface is flat.
    /// </summary>
    private static float Water() { return Find("Water").GetComponent<MeshFilter>().sharedMesh.vertices.Max(v => v.y); }

    [Fact]
    public void StartingAMatchShowsMainPlayingWithZeroCountersAndTheWaterBuilt()
    {
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.Equal(GameStates.PLAYING, GameStateManager.instance.GetState());
        Assert.Equal("0", Counter("Marshmallow"));
        Assert.Equal("0", Counter("Cookie"));
        Assert.Null(Find("Pause"));
        Assert.Equal(1f, Time.timeScale);
        // 4900 vertices means the water mesh is a 70 by 70 grid.
        Assert.Equal(70 * 70, Find("Water").GetComponent<MeshFilter>().sharedMesh.vertices.Length);
    }

    [Fact]
    public void EachPlayersAxesSteerTheirOwnFoamHead()
    {
        // An unknown word makes Play return an error message, and the next check shows head 1 has
        // not moved from its start at x = -60.
        Assert.Equal("unknown word: Sideways", Host.Play("30 Player1Vertical=1 Sideways"));
        Assert.Equal(-60f, At("Foam Head 1").x);

        // The checks show that player 1's vertical axis moves head 1 along +x while its z stays
        // 40. Player 2's horizontal axis moves head 2 along -z while its x stays 60.
        Host.Play("30 Player1Vertical=1 Player2Horizontal=1");
        Assert.True(At("Foam Head 1").x > -59f);
        Assert.Equal(40f, At("Foam Head 1").z);
        Assert.True(At("Foam Head 2").z < -41f);
        Assert.Equal(60f, At("Foam Head 2").x);
    }

    [Fact]
    public void HoldingTheFrothKeyDrainsPressureAndMakesWavesWithSteamAndSound()
    {
        Host.Play("45 Space");
        Assert.True(Steams(1));
        // Only player 1's key was held, so head 2 must stay quiet.
        Assert.False(Steams(2));
        Assert.True(Find("Foam Head 1").GetComponent<AudioSource>().isPlaying);
        Assert.True(Pointer(1) > 300f, "the pointer turns from 240 as pressure drains");
        Assert.True(Water() > 0f);

        // A script with no input words holds nothing, so steam and sound stop.
        Host.Play("45");
        Assert.False(Steams(1));
        Assert.False(Find("Foam Head 1").GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void AnEmptyGaugeLocksTheFoamUntilItHasRefilledToHalf()
    {
        // Holding Space this long empties the gauge, so steam stops even though Space is still
        // held.
        Host.Play("170 Space");
        Assert.False(Steams(1));
        Assert.True(Pointer(1) > 0f && Pointer(1) < 120f, "pressure is below half");

        // The gauge must refill past half during these steps before foam starts again.
        Host.Play("80 Space");
        Assert.True(Steams(1));
    }

    [Fact]
    public void WavesRaiseTheWaterThenFadeAndEndAndRestartRaiseAndLowerIt()
    {
        var water = Main.Instance.WaveManager;
        water.Add(new Vector2(0, 0), 1, 1);
        Host.Play("50");
        Assert.True(Water() > 1f);
        Host.Play("60");
        // After 110 steps in total, the single wave has faded and the water is flat again.
        Assert.Equal(0f, Water());

        water.End();
        Host.Play("120");
        Assert.True(water.IsEnded);
        // After End the water rises above 14, and Restart then lowers it to between 5 and 14 while
        // IsEnded is still true.
        Assert.True(Water() > 14f);

        water.Restart();
        Host.Play("30");
        Assert.True(water.IsEnded);
        Assert.InRange(Water(), 5f, 14f);
        Host.Play("60");
        Assert.False(water.IsEnded);
        Assert.Equal(0f, Water());
    }

    [Fact]
    public void WavesPushABoatAwayFromTheFoamHeadAndResetBringsItBack()
    {
        Host.Play("180 Space");
        // Boat 1 starts at x = -40, so this checks it was pushed more than 5 units along +x.
        Assert.True(At("Boat 1").x > -35f);

        Main.Reset();
        Assert.Equal(new Vector3(-40, 0, 40), At("Boat 1"));
        Assert.Equal(Vector3.zero, Find("Boat 1").GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void ABoatHittingItsTromboneScoresOneRoundAndTheRoundRestarts()
    {
        var log = new StringWriter();
        var console = Console.Out;
        // Console output is captured so the win message can be checked; the finally block restores
        // it even if an assertion throws.
        Console.SetOut(log);
        try
        {
            // Boat 1 placed here must not score, so the Cookie counter stays 0.
            Find("Boat 1").transform.position = new Vector3(0, 0, -40);
            Host.Play("1");
            Assert.Equal("0", Counter("Cookie"));

            Find("Boat 1").transform.position = new Vector3(-10, 0, 40);
            Host.Play("30");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal("1", Counter("Marshmallow"));
        Assert.Contains("Marshmallow Queen WINS!", log.ToString());
        Assert.True(Main.Instance.WaveManager.IsEnded);
        Assert.True(Water() > 3f);

        // After this pause both boats are back at their start x of -40 and 40, so the round has
        // restarted.
        Host.Play("40");
        Assert.Equal(-40f, At("Boat 1").x);
        Assert.Equal(40f, At("Boat 2").x);
        Find("Boat 1").transform.position = new Vector3(-10, 0, 40);
        Host.Play("90");
        Assert.Equal("1", Counter("Marshmallow"));
        Assert.False(Main.Instance.WaveManager.IsEnded);
    }

    [Fact]
    public void TheThirdRoundWinsTheMatchFreezesTimeAndLoadsTheWinScene()
    {
        // Two wins leave the match playing; the third win loads "Win Keks" and sets the time scale
        // to 0.
        GameManager.instance.WinCounter(Player.COOKIE);
        GameManager.instance.WinCounter(Player.COOKIE);
        Host.Play("2");
        Assert.Equal(GameStates.PLAYING, GameStateManager.instance.GetState());

        GameManager.instance.WinCounter(Player.COOKIE);
        Host.Play("2");
        Assert.Equal("Win Keks", SceneManager.GetActiveScene().name);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void MarshmallowsFallSplashAndGoAndNoneComeWhileTheWaterIsEnded()
    {
        Host.Play("170");
        Assert.Empty(Object.FindObjectsOfType<Marshmallow>());
        Host.Play("15");
        var first = Object.FindObjectsOfType<Marshmallow>().Single();
        Assert.True(first.transform.position.y > 100f);

        Host.Play("45");
        Assert.Null(first.GetComponent<Collider>());
        Assert.True(Water() > 0f);

        Main.Instance.WaveManager.End();
        Host.Play("150");
        // Unity overloads == so that a destroyed object compares equal to null, which Assert.Null
        // would not see.
        Assert.True(first == null);
        Assert.Empty(Object.FindObjectsOfType<Marshmallow>());
    }

    [Fact]
    public void EscapePausesAndThePanelsButtonsResumeRestartAndQuit()
    {
        // Once paused, the words resume, restart and quit press the pause panel's buttons.
        Host.Play("2 Escape");
        Assert.Equal(GameStates.PAUSED, GameStateManager.instance.GetState());
        Assert.NotNull(Find("Pause"));
        Assert.Equal(0f, Time.timeScale);

        Host.Play("resume");
        Assert.Null(Find("Pause"));
        Assert.Equal(1f, Time.timeScale);

        var manager = GameManager.instance;
        manager.WinCounter(Player.MARSHMALLOW);
        Host.Play("2 Escape");
        Host.Play("restart");
        // Restart reloads the scene, so a new GameManager replaces the old one and the counters go
        // back to 0.
        Assert.NotSame(manager, GameManager.instance);
        Assert.Equal("0", Counter("Marshmallow"));
        Assert.Equal(1f, Time.timeScale);

        Host.Play("quit");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void SwitchSceneLoadsItsSceneOnAClickOnItsKeyAfterItsTimeOrByName()
    {
        SceneManager.LoadScene("Win Marshmallow");
        // Unity finishes a LoadScene on the next frame, so a step runs before any input is sent.
        Host.Play("1");
        Host.Play("1 Mouse0");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);

        SceneManager.LoadScene("Win Marshmallow");
        Host.Play("1");
        Host.Play("1 Return");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);

        SceneManager.LoadScene("Win Keks");
        Host.Play("1");
        Object.FindObjectsOfType<SwitchScene>().Single().SelectScene("Win Marshmallow");
        Host.Play("1");
        Assert.Equal("Win Marshmallow", SceneManager.GetActiveScene().name);
        // With Time set to 0.1, the scene has not changed after 5 steps, but Main is loaded after
        // 10.
        Object.FindObjectsOfType<SwitchScene>().Single().Time = 0.1f;
        Host.Play("5");
        Assert.Equal("Win Marshmallow", SceneManager.GetActiveScene().name);
        Host.Play("5");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
    }
}
