/*
 * Holds the shared SceneTest base and the start-up tests. The base gives each test a new GameScene
 * and turns seconds into fixed engine ticks. The start-up tests cover the console Program, session
 * counting, the camera zoom, likes from taps and from earnings, and the session refresh on resume.
 * Parallel runs are disabled for the assembly because the tests share EngineLoop and the console.
 */
using System;
using System.IO;
using System.Linq;
using Big;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays the scene that the program builds; it is torn down after.</summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// Each test instance gets its own scene, which Dispose tears down after the test.
    /// </summary>
    protected readonly GameScene scene = new GameScene();
    protected PlayerData player => scene.Get<PlayerData>();
    protected static void Wait(float seconds, float fps = 60)
    {
        // Runs round(seconds × fps) ticks of 1/fps. For example, Wait(0.55f) is 33 ticks and
        // Wait(2.1f, 10) is 21 ticks.
        for (int i = 0; i < Math.Round(seconds * fps); i++) EngineLoop.Tick(1 / fps);
    }
    public void Dispose() => scene.Dispose();
}

public class StartTests : SceneTest
{
    [Fact]
    public void ProgramRunsCommandsUntilInputEndsAndExitsZero()
    {
        // The inherited scene is disposed first, so Program.Main starts from no scene. Dispose
        // runs again at teardown.
        scene.Dispose();
        var output = new StringWriter();
        Console.SetOut(output);
        // After "wait 0.5" and "tap 2", the program prints 0.2 buffered likes, and opening the
        // wardrobe prints its controls as shown.
        Console.SetIn(new StringReader("wait 0.5\ntap 2\nopen Wardrobe\n"));
        Assert.Equal(0, Program.Main());
        Assert.Contains("player.BufferedLikes: 0.2", output.ToString());
        Assert.Contains("WardrobeControls: shown", output.ToString());
    }

    [Fact]
    public void StartBindsInitialisesAndStartsEverything()
    {
        Assert.Equal(1, scene.Get<OnlineOnlySessionService>().Sessions.Value);
        Assert.False(scene.Find("WardrobeControls").activeSelf);
        EngineLoop.Tick(1 / 60f);
        // After one tick the camera sits 1.3 below the fit size, which is scaled by the screen's
        // aspect ratio.
        float fit = 0.9522f * new Vector3(-7.6f, 0f, 7.6f).magnitude / (Screen.width / (float)Screen.height);
        Assert.Equal(fit - 1.3f, Camera.main.orthographicSize, 2);
    }

    [Fact]
    public void CameraZoomEasesOutToTheFitSizeAndStops()
    {
        var camera = Camera.main;
        float fit = 0.9522f * new Vector3(-7.6f, 0f, 7.6f).magnitude / (Screen.width / (float)Screen.height);
        // By 2.5 s the zoom is part way out. By 6.5 s it has settled just under the fit size and
        // stays there for the next second.
        Wait(2.5f, 10);
        Assert.InRange(camera.orthographicSize, fit - 1.2f, fit - 0.01f);
        Wait(4, 10);
        float settled = camera.orthographicSize;
        Wait(1, 10);
        Assert.Equal(settled, camera.orthographicSize);
        Assert.InRange(settled, fit - 0.01f, fit);
    }

    [Fact]
    public void TapsAddFiveTapsWorthOfLikes()
    {
        BigDouble perTap = scene.Get<TappingService>().AverageLikesFromTap;
        // The second argument of Tick is the number of taps in the frame.
        EngineLoop.Tick(1 / 60f, 5);
        Assert.Equal((perTap * 5).ToDouble(), player.BufferedLikes.Value.ToDouble(), 6);
        Assert.Equal(player.BufferedLikes.Value, player.LifetimeLikes.Value);
        Assert.True(scene.Get<TappingService>().TappingIntensityCurve.Value > 0);
    }

    [Fact]
    public void EarningsComeInAsLikesEachFrame()
    {
        scene.Get<GameService>().TotalEarningsPerSecond.Value = 10;
        Wait(1);
        // Ten per second over one second adds about 10 to PrestigeLikes.
        Assert.Equal(10, player.PrestigeLikes.Value.ToDouble(), 3);
    }

    [Fact]
    public void SessionRefreshesOnResumeOnly()
    {
        var sessions = scene.Get<OnlineOnlySessionService>().Sessions;
        // Pausing alone leaves the count at 1, and only the resume adds a session.
        EngineLoop.Pause(true);
        Assert.Equal(1, sessions.Value);
        EngineLoop.Pause(false);
        Assert.Equal(2, sessions.Value);
    }
}
