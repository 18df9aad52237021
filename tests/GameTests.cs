/*
 * Plays the game's scene end to end through its own objects. Each test reloads the scene, then
 * runs 60 fps frames and makes the player's taps through helpers that find objects by name. Wait
 * and Until advance time. The per-stage helpers each play one system: comets, rings, Simon,
 * trajectory and power buttons. PlayDiagnostics chains them in the order the first test checks.
 * Assertions read lights, texts, panel visibility and z rotations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stand-in's world is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the ship's scene as the example does, runs its frames and makes the player's taps.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        // xUnit builds a new instance for each test, so every test starts on a freshly loaded
        // scene.
        Scene.Load();
    }

    /// <summary>
    /// Each helper looks its object up by name on every call, so after a Scene.Load in the middle
    /// of a test it sees the new scene's objects.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    static bool Shown(string name) => GameObject.Find(name).activeSelf;
    /// <summary>
    /// Light images are named after their system, so "Heat" reads the colour of "HeatLight".
    /// </summary>
    static Color LightOf(string game) => Find<Image>(game + "Light").color;
    static float Angle(string name) => GameObject.Find(name).transform.rotation.eulerAngles.z;
    static void Tap(string name) => Find<Button>(name).Pressed();

    static void Wait(float seconds)
    {
        // Time becomes a rounded frame count: 2.7 s runs 162 frames and 0.1 s runs 6.
        for (int i = 0; i < Math.Round(seconds * 60); i++)
        {
            Engine.RunFrame(1 / 60f);
        }
    }

    /// <summary>Runs frames, making the player's move before each, until done; a minute at most.</summary>
    static void Until(Func<bool> done, Action move = null)
    {
        for (int frame = 0; !done(); frame++)
        {
            // 3600 frames of 1/60 s make the minute. done is checked before each frame, so an
            // already-true condition runs no frames.
            Assert.True(frame < 3600, "timed out");
            move?.Invoke();
            Engine.RunFrame(1 / 60f);
        }
    }

    // The player's part of each diagnostic run.
    static void TapComets()
    {
        for (int i = 1; i <= 4; i++)
        {
            // All four pooled comets are blown up every frame, whichever of them are showing.
            Find<Comet>("Comet" + i).BlowUp();
        }
    }

    /// <summary>
    /// The Heat light turning red marks the end of the comet run, as the asteroid test shows after
    /// its fifth comet.
    /// </summary>
    static void DestroyComets() => Until(() => LightOf("Heat").Equals(Color.red), TapComets);

    static void StopRing(Func<bool> when)
    {
        // The half-second wait lets the next ring turn before polling starts, and the press lands
        // on the first frame where when holds.
        Wait(0.5f);
        Until(when);
        Find<HeatShieldPress>("HeatScreen").PressedScreen();
    }

    /// <summary>How far past a 90° step of the ring before this ring is, in 0–90.</summary>
    static float Offset(string ring, string before) => ((Angle(ring) - Angle(before)) % 90 + 90) % 90;
    /// <summary>
    /// Accepts within 1° of either edge of a step: ring 10° and before 280° give ((-270 % 90) + 90)
    /// % 90 = 0.
    /// </summary>
    static bool InLine(string ring, string before) => Offset(ring, before) < 1 || Offset(ring, before) > 89;

    static void AlignRings()
    {
        // Ring3 stops first and has nothing to line up with, so it stops wherever it is. Ring2 is
        // then matched to Ring3, and Ring1 to Ring2.
        StopRing(() => true);
        StopRing(() => InLine("Ring2", "Ring3"));
        StopRing(() => InLine("Ring1", "Ring2"));
    }

    /// <summary>The buttons flashed, in order, once the block that covers them is gone.</summary>
    static List<int> WatchSimon()
    {
        var seen = new List<int>();
        var flashing = new bool[4];
        Until(() => seen.Count == 4, () =>
        {
            for (int i = 0; i < 4; i++)
            {
                var flash = Find<Image>("Simon" + (i + 1)).color.Equals(Color.white);
                // Counting only the frame a button turns white records one long flash once. A
                // repeated button must leave white between its flashes.
                if (flash && !flashing[i])
                {
                    seen.Add(i);
                }
                flashing[i] = flash;
            }
        });
        // Taps made while the block still covers the buttons are not taken, so the sequence is
        // returned only once it is gone.
        Until(() => !Shown("SimonBlock"));
        return seen;
    }

    /// <summary>
    /// Indices 0–3 map to buttons Simon1–Simon4.
    /// </summary>
    static void RepeatSimon() => WatchSimon().ForEach(i => Tap("Simon" + (i + 1)));

    /// <summary>
    /// The window spans 0° from 356° up to 3°, since the angle reads in 0–360.
    /// </summary>
    static bool Aligned() => Angle("Pivot") < 3 || Angle("Pivot") > 356;

    static void AlignTrajectory()
    {
        // No frames run between taps, so each arrow press must turn the pivot at once, as the
        // arrow test asserts.
        while (!Aligned())
        {
            Tap("RightArrow");
        }
        Tap("CheckButton");
    }

    static Button[] LitPowerButtons() =>
        Enumerable.Range(1, 9).Select(i => Find<Button>("Power" + i)).Where(b => b.IsButtonOn()).ToArray();

    static void PlayDiagnostics()
    {
        DestroyComets();
        AlignRings();
        RepeatSimon();
        AlignTrajectory();
        // The power buttons light between 2.55 and 2.65 s after the check, as the outage test
        // shows. 2.7 s leaves a margin.
        Wait(2.7f);
        Array.ForEach(LitPowerButtons(), b => b.Pressed());
    }

    [Fact]
    public void DiagnosticsRunEachSystemInOrderWithoutCountdownsThenMalfunctionsCome()
    {
        string[] countdowns = { "HeatTimeLeft", "SimonTimeLeft", "TrajectoryTimeLeft", "LifeLeftL" };
        // Any non-empty countdown text means a timed malfunction is running.
        Func<bool> counting = () => countdowns.Any(name => Find<Text>(name).text != string.Empty);
        Wait(0.1f);
        Assert.True(Find<Image>("Comet1").enabled);
        Assert.Equal(Color.white, LightOf("Heat"));
        DestroyComets();
        Assert.False(counting());
        Assert.Equal(Color.white, LightOf("Simon"));
        AlignRings();
        Assert.Equal(Color.green, LightOf("Heat"));
        var sequence = WatchSimon();
        Assert.False(counting());
        Assert.Equal(Color.white, LightOf("Trajectory"));
        sequence.ForEach(i => Tap("Simon" + (i + 1)));
        Assert.Equal(Color.green, LightOf("Simon"));
        Assert.False(counting());
        AlignTrajectory();
        Assert.Equal(Color.green, LightOf("Trajectory"));
        Wait(2.7f);
        Assert.Equal(3, LitPowerButtons().Length);
        Assert.False(counting());
        Array.ForEach(LitPowerButtons(), b => b.Pressed());
        Assert.True(Find<Light>("PreGameLight").enabled);
        // The player keeps the comets off while waiting for a malfunction with a countdown.
        Until(counting, TapComets);
    }

    [Fact]
    public void AsteroidDestroyerCometsComeOneByOneAndHitsCostLives()
    {
        var asteroids = Find<AsteroidDestroyer>("AsteroidDestroyer");
        Wait(0.1f);
        Assert.True(Find<Image>("Comet1").enabled);
        Assert.False(Find<Image>("Comet2").enabled);
        // Waits for the first comet to hit the pod.
        Until(() => asteroids.lives == 2);
        Assert.Equal(Color.red, LightOf("Asteroid"));
        Assert.True(asteroids.f1.gameObject.activeSelf && asteroids.f1.isPlaying);
        Assert.False(asteroids.f2.isPlaying);
        Until(() => Find<Image>("Comet2").enabled);
        Find<Comet>("Comet2").BlowUp();
        Wait(0.6f);
        Assert.False(Find<Image>("Comet2").enabled);
        Assert.Equal(Color.green, LightOf("Asteroid"));
        // The pool wraps: the comet that hit the pod comes again from the top.
        Until(() => Find<Image>("Comet1").enabled, TapComets);
        // The explosion image is expected to be off once the comet comes back.
        Assert.False(Find<Image>("Comet1Explosion").enabled);
        Assert.Equal(2, asteroids.lives);
        // One hit the pod and three destroyed: the fifth comet ends the run.
        Assert.Equal(Color.white, LightOf("Heat"));
        Find<Comet>("Comet1").BlowUp();
        Assert.Equal(Color.red, LightOf("Heat"));

        // A comet still in flight when the pool wraps starts again from the top at its own speed.
        Scene.Load();
        asteroids = Find<AsteroidDestroyer>("AsteroidDestroyer");
        var comet1 = GameObject.Find("Comet1").transform;
        // A slow speed keeps Comet1 in flight when the pool wraps back to it.
        Array.ForEach(asteroids.cometPool.GetComponentsInChildren<Comet>(), c => c.speed = 0.1f);
        Wait(0.2f);
        // Exact float equality works here only because a respawn sets the y position to ySpawn
        // itself.
        Until(() => comet1.localPosition.y == asteroids.ySpawn);
        Wait(1);
        // After one second at speed 0.1 the comet should sit about 0.1 below the spawn height. The
        // range allows for frame rounding.
        Assert.InRange(asteroids.ySpawn - comet1.localPosition.y, 0.08f, 0.12f);

        Scene.Load();
        // With no taps every comet hits, and the game ends with lives at -1.
        Until(() => Shown("GameOverPanel"));
        Assert.Equal(-1, Find<AsteroidDestroyer>("AsteroidDestroyer").lives);
    }

    [Fact]
    public void HeatShieldsEndWhenRingsStopInLineAndRestartOnAStopOutOfLine()
    {
        DestroyComets();
        var screen = Find<HeatShieldPress>("HeatScreen");
        screen.PressedScreen();
        var ring2 = Angle("Ring2");
        // The second press comes with no frame between, and Ring2 is expected to keep turning
        // afterwards.
        screen.PressedScreen();
        Wait(0.1f);
        Assert.NotEqual(ring2, Angle("Ring2"));

        var console = Console.Out;
        var output = new StringWriter();
        // Console output is captured to read the sound log and restored before the asserts.
        Console.SetOut(output);
        // An offset of 30–60° is as far from in line as a ring can get.
        StopRing(() => Offset("Ring2", "Ring3") is > 30 and < 60);
        Console.SetOut(console);
        var ring3 = Angle("Ring3");
        Wait(0.1f);
        Assert.NotEqual(ring3, Angle("Ring3"));
        // Blue marks the ring to be stopped next, so a wrong stop sends the player back to Ring3.
        Assert.Equal(Color.blue, Find<Image>("Ring3").color);
        Assert.Contains("sound: wrongAnswer", output.ToString());

        AlignRings();
        Assert.Equal(Color.green, LightOf("Heat"));
    }

    [Fact]
    public void HeatShieldsTakeARingInLineAcrossTheWrapAt360()
    {
        DestroyComets();
        // Ring 3 stops at 268–269, so ring 2 is in line at 358–359 and 1–4 is within errorMargin.
        StopRing(() => Angle("Ring3") > 268 && Angle("Ring3") < 269);
        StopRing(() => Angle("Ring2") > 1 && Angle("Ring2") < 2);
        // Ring1 turning blue shows that Ring2 was accepted across the wrap.
        Assert.Equal(Color.blue, Find<Image>("Ring1").color);
    }

    [Fact]
    public void SimonSaysEndsOnTheRepeatedSequenceAndAWrongPressStartsANewOne()
    {
        DestroyComets();
        AlignRings();
        var sequence = WatchSimon();
        // Always a different button than the first of the sequence: index 3 becomes (4 % 4) + 1,
        // Simon1 rather than Simon4.
        Tap("Simon" + ((sequence[0] + 1) % 4 + 1));
        // Presses before the new sequence starts are not taken.
        sequence.ForEach(i => Tap("Simon" + (i + 1)));
        Assert.Equal(Color.red, LightOf("Simon"));
        Wait(0.6f);
        // The block showing again means a new sequence is being played.
        Assert.True(Shown("SimonBlock"));
        RepeatSimon();
        Assert.Equal(Color.green, LightOf("Simon"));
    }

    [Fact]
    public void TrajectoryArrowsTurnThePivotAndACheckNearZeroAligns()
    {
        DestroyComets();
        AlignRings();
        RepeatSimon();
        var start = Angle("Pivot");
        Tap("LeftArrow");
        // Each left tap adds 6°, wrapped at 360 and compared to three decimals.
        Assert.Equal((start + 6) % 360, Angle("Pivot"), 3);
        // Turns the pivot out of the aligned window so the check fails.
        while (Aligned())
        {
            Tap("LeftArrow");
        }
        Tap("CheckButton");
        Wait(0.3f);
        // After a failed check the button is off at 0.3 s and back on by 0.35 s.
        Assert.False(Find<Button>("CheckButton").IsButtonOn());
        Wait(0.05f);
        Assert.True(Find<Button>("CheckButton").IsButtonOn());

        var trajectory = Find<TrajectoryAlignment>("TrajectoryAlignment");
        // While powered down, arrow taps leave the pivot where it is. PowerUp restores them for
        // the rest of the test.
        trajectory.PowerDown();
        var angle = Angle("Pivot");
        Tap("LeftArrow");
        Assert.Equal(angle, Angle("Pivot"));
        trajectory.PowerUp();

        AlignTrajectory();
        Assert.Equal("Aligned", Find<Text>("AlignedText").text);
        Assert.Equal(Color.green, Find<Text>("AlignedText").color);
        Assert.Equal(Color.green, LightOf("Trajectory"));
    }

    [Fact]
    public void PowerOutageLightsButtonsThatBringPowerBackAndOneMoreEachTime()
    {
        DestroyComets();
        AlignRings();
        RepeatSimon();
        AlignTrajectory();
        Wait(2.55f);
        // At 2.55 s the outage has not begun. By 2.65 s the heat panel is hidden, the Simon
        // power-down shows and three buttons are lit.
        Assert.True(Shown("HeatShieldsPanel"));
        Assert.Empty(LitPowerButtons());
        Wait(0.1f);
        Assert.False(Shown("HeatShieldsPanel"));
        Assert.True(Shown("SimonPowerDown"));
        Assert.Equal(3, LitPowerButtons().Length);
        Assert.False(Find<Light>("RoomLight1").enabled);
        Array.ForEach(LitPowerButtons(), b => b.Pressed());
        Assert.True(Find<Light>("RoomLight1").enabled);
        Assert.True(Shown("HeatShieldsPanel"));
        Assert.False(Shown("SimonPowerDown"));

        // The L key brings the next outage, which is expected to light one more button than the
        // first.
        Engine.PressKey(KeyCode.L);
        Wait(2.7f);
        Assert.Equal(4, LitPowerButtons().Length);
    }

    [Fact]
    public void PowerOutageShowsTheLifeLeftAsAPercentOnBothTexts()
    {
        PlayDiagnostics();
        Engine.PressKey(KeyCode.L);
        Wait(2.7f);
        Assert.Equal("100", Find<Text>("LifeLeftL").text);
        Wait(10);
        // Ten seconds into the outage the life left reads two thirds, printed as a float on both
        // sides.
        Assert.Equal("66.66667", Find<Text>("LifeLeftL").text);
        Assert.Equal("66.66667", Find<Text>("LifeLeftR").text);
    }

    [Fact]
    public void ACountdownThatRunsOutIsGameOver()
    {
        var handler = Find<GameHandler>("GameHandler");
        // No malfunction comes but the one started here.
        handler.minGameDelay = handler.maxGameDelay = 1000;
        PlayDiagnostics();
        handler.heatShields.ActivateGameCall();
        // The game ends within the second after timeLimit: not yet at +0.95 s, but by +1.05 s.
        Wait(handler.heatShields.timeLimit + 0.95f);
        Assert.False(Shown("GameOverPanel"));
        Wait(0.1f);
        Assert.True(Shown("GameOverPanel"));
        var ring = Angle("Ring1");
        Wait(1);
        // After game over the rings stop turning.
        Assert.Equal(ring, Angle("Ring1"));
    }
}
