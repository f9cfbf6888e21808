/*
 * Builds the objects by hand. One manager object carries the game, timer and particle scripts, and
 * a separate object carries the store script. Every field those scripts are given is set before
 * Start is called. Each frame then sets a fixed time step and calls Update on each script through
 * reflection, always in the order game, timer, particles, store. Hold sets the static input state
 * around a run of such frames.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built in code and wired as the inspector would, and the engine's frame loop:
/// Start once, then Update on each script every frame, called by name as the engine does.
/// </summary>
public class Scene
{
    /// <summary>
    /// Sixty frames advance one second, so 30 frames give 0.5 s.
    /// </summary>
    public const float FrameTime = 1 / 60f;
    public readonly SpinningObject game;
    public readonly CountUp_Timer timer;
    public readonly ParticleHandler particles;
    public readonly GoToPromotion store;
    private readonly MonoBehaviour[] scripts;

    public Scene()
    {
        // Touch positions passed to Hold are read against this 1080 by 1920 screen. The tests use
        // points such as (540, 0) and (1080, 960) as edge midpoints.
        Screen.width = 1080;
        Screen.height = 1920;
        var manager = new GameObject();
        game = manager.AddComponent<SpinningObject>();
        timer = manager.AddComponent<CountUp_Timer>();
        particles = manager.AddComponent<ParticleHandler>();
        store = new GameObject().AddComponent<GoToPromotion>();

        game.timer = timer;
        game.BombParticles = new GameObject();
        game.spinningObject = new GameObject();
        game.spinningObject.AddComponent<Rigidbody>();
        game.tutorial = new GameObject();
        // Hidden objects start inactive.
        game.GameOver_Object = Hidden();
        game.Exploded_Object = Hidden();
        game.Score = new GameObject();
        game.Score.AddComponent<Text>();
        game.ReplayButton = Hidden();
        game.GameOverScore = Hidden();
        // GameOver_Text is the Text component on GameOverScore, so both references reach one
        // label.
        game.GameOver_Text = game.GameOverScore.AddComponent<Text>();
        game.Statistic_TimePlayed = Hidden(true);
        game.Statistic_ObjectsStopped = Hidden(true);
        game.Statistic_AverageTime = Hidden(true);
        game.Statistic_BestTime = Hidden(true);
        game.Statistic_WorstTime = Hidden(true);
        game.maxTorqueMagnitude = 10;
        game.startVelocityFactor = 1;

        timer.mg = game;
        timer.fuse = new GameObject();
        // The timer's text and the Score object's text are one component.
        timer.CountUp_Text = game.Score.GetComponent<Text>();
        timer.height = 0.8f;

        particles.sp = timer;
        particles.particle1 = new GameObject().AddComponent<ParticleSystem>();
        particles.particle2 = new GameObject().AddComponent<ParticleSystem>();

        // This order is the order in which Start and each frame's Update run.
        scripts = new MonoBehaviour[] { game, timer, particles, store };
        // This runs only once every field above is set.
        Call("Start");
    }

    private static GameObject Hidden(bool withText = false)
    {
        var hidden = new GameObject();
        hidden.SetActive(false);
        if (withText)
        {
            hidden.AddComponent<Text>();
        }
        return hidden;
    }

    private void Call(string method)
    {
        foreach (MonoBehaviour script in scripts)
        {
            // Only non-public instance methods are found. A script with none of that name yields
            // null, and the ?. skips it.
            script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(script, null);
        }
    }

    public void Frame()
    {
        // This is set before every Update pass, so each script sees FrameTime.
        Time.deltaTime = FrameTime;
        Call("Update");
    }

    /// <summary>A touch held at screen point x, y for the given frames.</summary>
    public void Hold(int x, int y, int frames)
    {
        Input.mousePosition = new Vector2(x, y);
        Input.mouseButtonHeld = true;
        Frames(frames);
        // The touch is released afterwards, so later Frames calls run with no touch.
        Input.mouseButtonHeld = false;
    }

    public void Frames(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Frame();
        }
    }
}
