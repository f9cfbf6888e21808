/*
 * Drives whole rounds through a fresh Scene in each test, using frames, touches and button calls.
 * It then checks spin, timer text, statistic labels, the saved statistics file and the ad count.
 * The constructor points the data path at a new temporary folder and resets the ad counter, and
 * Dispose deletes that folder, so no saved statistics carry between tests. Brake stops a round
 * with edge touches, and AssertShown compares the five labels with expected numbers.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// The stand-in's state (time, input, paths, ad count) is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game through the example's scene, on a fresh persistent data folder each test.</summary>
public class GameTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private readonly string statisticsFile;

    public GameTests()
    {
        // This is a static path, so it is replaced before each test builds its scene.
        Application.persistentDataPath = folder;
        statisticsFile = Path.Combine(folder, "statistics.dat");
        Advertisement.shown = 0;
    }

    public void Dispose() => Directory.Delete(folder, true);

    private static Vector3 Spin(Scene scene) => scene.game.spinningObject.GetComponent<Rigidbody>().angularVelocity;

    /// <summary>Brakes each axis to zero with full torque at the screen's edges (1/6 a frame); returns the round's time.</summary>
    private static float Brake(Scene scene)
    {
        Vector3 spin = Spin(scene);
        // An edge touch changes spin by torque 10 times 1/60, which is 1/6 per frame, so the frame
        // count is |spin| times 6. For example, a spin.x of 3 gives 18 frames at the top edge,
        // whose torque on x is negative.
        scene.Hold(540, spin.x > 0 ? 0 : 1920, (int)Math.Round(Math.Abs(spin.x) * 6));
        // The right edge pushes y down and the left edge pushes it up.
        scene.Hold(spin.y > 0 ? 1080 : 0, 960, (int)Math.Round(Math.Abs(spin.y) * 6));
        // Once both axes reach zero, the round must be over.
        Assert.False(scene.game.gameStarted);
        return scene.timer.getTime();
    }

    private static void AssertShown(Scene scene, float played, int stopped, float best, float worst)
    {
        SpinningObject game = scene.game;
        // The average is played divided by stopped, with every value shown to two decimals.
        Assert.Equal(new[] { "Time Played: " + played.ToString("F2") + "s", "Bombs Stopped: " + stopped,
                "Average Time: " + (played / stopped).ToString("F2") + "s", "Best: " + best.ToString("F2") + "s",
                "Worst Time: " + worst.ToString("F2") + "s" },
            new[] { game.Statistic_TimePlayed, game.Statistic_ObjectsStopped, game.Statistic_AverageTime,
                game.Statistic_BestTime, game.Statistic_WorstTime }.Select(statistic => statistic.GetComponent<Text>().text));
    }

    [Fact]
    public void PlayStartsASpinningRoundAndTheTimerCounts()
    {
        var scene = new Scene();
        // Before Play, a touch must leave spin, timer text and the statistics file untouched.
        scene.Hold(540, 0, 30);
        Assert.Equal(0, Spin(scene).x);
        Assert.Equal("", scene.timer.CountUp_Text.text);
        Assert.False(File.Exists(statisticsFile));

        scene.game.PlayButton();
        Vector3 spin = Spin(scene);
        // Each starting axis is 2, 3 or 4 in either sign, with no z.
        Assert.Contains(Math.Abs(spin.x), new[] { 2f, 3f, 4f });
        Assert.Contains(Math.Abs(spin.y), new[] { 2f, 3f, 4f });
        Assert.Equal(0, spin.z);
        scene.Frames(30);
        // 30 frames of 1/60 s read as 0.50s.
        Assert.Equal("0.50s", scene.timer.CountUp_Text.text);
    }

    [Fact]
    public void SavedAverageSetsTheFuseAndTheFuseTilts()
    {
        // The saved average is 120 / 40 = 3 s per bomb.
        File.WriteAllText(statisticsFile, "{\"secondsPlayed\":120,\"objectsStopped\":40,\"highscore\":2,\"lowscore\":4}");
        var scene = new Scene();
        scene.game.PlayButton();
        // 195 frames is 3.25 s. The expected tilt is computed with the timer height of 0.8.
        scene.Frames(195);
        Assert.Equal(-90 - Math.Asin(0.5 * 0.8 * 1.35 / 1.2) * 180 / Math.PI,
            scene.timer.fuse.transform.localRotation.eulerAngles.x, 0.01);
        // After 387 frames (6.45 s) the round still runs, and 3 frames later (6.5 s) it has
        // exploded.
        scene.Frames(192);
        Assert.True(scene.game.gameStarted);
        scene.Frames(3);
        Assert.False(scene.game.gameStarted);
        Assert.True(scene.game.Exploded_Object.activeSelf);
    }

    [Fact]
    public void EachScreenTriangleSteersItsAxisWithTorqueGrowingTowardTheEdge()
    {
        var scene = new Scene();
        scene.game.PlayButton();
        // The four edge midpoints give full torque of -1 or +1 on one axis each. (540, 480) lies
        // halfway from the centre to the top, and its expected torque is -(0.5^2.6), about -0.165.
        foreach (var (x, y, torqueX, torqueY) in new[] { (540, 0, -1, 0), (540, 1920, 1, 0), (1080, 960, 0, -1),
            (0, 960, 0, 1), (540, 480, -Math.Pow(0.5, 2.6), 0) })
        {
            Vector3 before = Spin(scene);
            scene.Hold(x, y, 1);
            // One frame's change is torque times maxTorqueMagnitude 10 over 60. An edge gives
            // about 0.1667.
            Assert.Equal(torqueX * 10.0 / 60, Spin(scene).x - before.x, 1e-4);
            Assert.Equal(torqueY * 10.0 / 60, Spin(scene).y - before.y, 1e-4);
        }
    }

    [Fact]
    public void StoppingTheBombEndsTheRoundAndUpdatesTheStatistics()
    {
        var scene = new Scene();
        scene.game.PlayButton();
        // One second passes before braking, so the first round is longer than the second, which is
        // braked at once.
        scene.Frames(60);
        float first = Brake(scene);
        Assert.Equal("in " + first.ToString("F2") + "s", scene.game.GameOver_Text.text);
        AssertShown(scene, first, 1, first, first);

        scene.game.RestartButton();
        float second = Brake(scene);
        Assert.True(second < first);
        // The shorter second round becomes best, and the first stays worst.
        AssertShown(scene, first + second, 2, second, first);
    }

    [Fact]
    public void BurnOutExplodesOnceAndKeepsTheStopCount()
    {
        var scene = new Scene();
        scene.game.PlayButton();
        float stopped = Brake(scene);
        scene.game.RestartButton();
        // 2402 frames, about 40 s, pass with no touch.
        scene.Frames(2402);
        Assert.False(scene.game.gameStarted);
        Assert.False(scene.game.spinningObject.activeSelf);
        Assert.True(scene.game.Exploded_Object.activeSelf);
        float burnt = scene.timer.getTime();
        // The burnt round adds to time played and sets worst, but the stop count stays at 1.
        AssertShown(scene, stopped + burnt, 1, stopped, burnt);
        string saved = File.ReadAllText(statisticsFile);
        int ads = Advertisement.shown;

        // Sixty more frames must not save again or show another ad. Each particle system ends with
        // 200 emitted.
        scene.Frames(60);
        Assert.Equal(200, scene.particles.particle1.emitted);
        Assert.Equal(200, scene.particles.particle2.emitted);
        Assert.Equal(saved, File.ReadAllText(statisticsFile));
        Assert.Equal(ads, Advertisement.shown);
    }

    [Fact]
    public void ReplayClearsTheTimeAndStartsANewRound()
    {
        var scene = new Scene();
        scene.game.PlayButton();
        Brake(scene);
        scene.game.RestartButton();
        // The time is cleared at once on restart, before any frame runs.
        Assert.Equal(0, scene.timer.getTime());
        scene.Frames(1);
        Assert.True(scene.game.gameStarted);
        Assert.NotEqual(0, Spin(scene).x);
        // One frame of 1/60 s (0.0167) is shown rounded as 0.02s.
        Assert.Equal("0.02s", scene.timer.CountUp_Text.text);
    }

    [Fact]
    public void CorruptStatisticsReadAsNoDataAndAreWrittenAfresh()
    {
        File.WriteAllText(statisticsFile, "{ not json");
        var scene = new Scene();
        SpinningObject.DatabaseElement data = scene.game.readFromDatabase();
        // Unparsable JSON reads back as -1 in all four fields.
        Assert.Equal(new float[] { -1, -1, -1, -1 }, new[] { data.secondsPlayed, data.objectsStopped, data.highscore, data.lowscore });
        scene.game.PlayButton();
        float time = Brake(scene);
        // After one round, the labels show only that round, as if nothing had been saved.
        AssertShown(scene, time, 1, time, time);
    }

    [Fact]
    public void AnAdIsShownOnceTimeSinceTheLastPassesOneAndAHalfTimesTheAverage()
    {
        var scene = new Scene();
        scene.game.PlayButton();
        // The first round lasts about 3 s, and later rounds are braked at once. One ad is expected
        // after the second round and none after the third.
        scene.Frames(180);
        Brake(scene);
        Assert.Equal(0, Advertisement.shown);
        scene.game.RestartButton();
        Brake(scene);
        Assert.Equal(1, Advertisement.shown);
        scene.game.RestartButton();
        Brake(scene);
        Assert.Equal(1, Advertisement.shown);
    }

    [Fact]
    public void TimeSinceAdCountsRoundsNotTheSavedTimePlayed()
    {
        // Saved play of 1000 s would exceed 1.5 times the 100 s average if it counted toward the
        // ad. Zero ads are expected.
        File.WriteAllText(statisticsFile, "{\"secondsPlayed\":1000,\"objectsStopped\":10,\"highscore\":50,\"lowscore\":150}");
        var scene = new Scene();
        scene.game.PlayButton();
        Brake(scene);
        scene.game.RestartButton();
        Brake(scene);
        Assert.Equal(0, Advertisement.shown);
    }

    [Fact]
    public void StoreButtonOpensTheStoreListing()
    {
        // The store is used without starting a round.
        new Scene().store.GoToStore();
        Assert.Equal("https://play.google.com/store/apps/details?id=com.example.bombgame", Application.openedURL);
    }
}
