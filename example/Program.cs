/*
 * Each line is split into words and matched to exactly one command, with its word count and
 * numbers checked. The command goes to the game, the store or the scene's frame driver. A status
 * line follows with the timer text, the rigidbody's spin and the fuse's x tilt. If a round that
 * was running before the command has stopped by the end of it, the outcome and the five statistic
 * labels are printed too.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// Reads one command a line and, after each, prints what the screen shows of the round.
var scene = new Scene();
SpinningObject game = scene.game;
string line;
while ((line = Console.ReadLine()) != null)
{
    // This is captured before the command runs, so a round that ends during it can be detected by
    // comparing afterwards.
    bool running = game.gameStarted;
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Words that are not integers become -1, which the range checks reject. The command word
    // itself is always -1, hence the checks on numbers[1..]. For example, "hold 540 x 3" fails and
    // prints the usage.
    int[] numbers = Array.ConvertAll(words, word => int.TryParse(word, out int number) ? number : -1);
    string command = words.Length > 0 ? words[0] : "";
    if (command == "play" && words.Length == 1)
    {
        game.PlayButton();
    }
    else if (command == "replay" && words.Length == 1)
    {
        game.RestartButton();
    }
    else if (command == "store" && words.Length == 1)
    {
        scene.store.GoToStore();
    }
    else if (command == "hold" && words.Length == 4 && Array.TrueForAll(numbers[1..], number => number >= 0))
    {
        scene.Hold(numbers[1], numbers[2], numbers[3]);
    }
    else if (command == "wait" && words.Length == 2 && numbers[1] >= 0)
    {
        scene.Frames(numbers[1]);
    }
    else
    {
        Console.WriteLine("usage: play | replay | store | hold X Y N (touch at X,Y for N frames) | wait N (N frames)");
        // This skips the status print, so a line that is not understood only prints the usage.
        continue;
    }
    Vector3 spin = game.spinningObject.GetComponent<Rigidbody>().angularVelocity;
    Console.WriteLine($"timer {scene.timer.CountUp_Text.text}  spin {spin.x:F2} {spin.y:F2} {spin.z:F2}  fuse tilt {scene.timer.fuse.transform.localRotation.eulerAngles.x:F1}");
    if (running && !game.gameStarted)
    {
        // The failed flag picks the explosion report. That report adds up the counts passed to
        // Emit on both particle systems.
        Console.WriteLine(scene.timer.failed
            ? $"the bomb exploded: {scene.particles.particle1.emitted + scene.particles.particle2.emitted} particles emitted"
            : "stopped " + game.GameOver_Text.text);
        foreach (GameObject statistic in new[] { game.Statistic_TimePlayed, game.Statistic_ObjectsStopped,
            game.Statistic_AverageTime, game.Statistic_BestTime, game.Statistic_WorstTime })
        {
            Console.WriteLine(statistic.GetComponent<Text>().text);
        }
    }
}
