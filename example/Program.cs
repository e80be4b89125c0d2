using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts the game: builds the scene, then runs the frames of the input script named on the
/// command line, printing a status line each game second.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        GameManager gameManager = Scene.Build();
        Play(gameManager, File.ReadAllText(args[0]));
    }

    /// <summary>
    /// Each line is "seconds held...": how long the state lasts, then the keys held (left, right, up,
    /// down, fire1, fire2, sprint) and "touch X Y" for a finger at a screen point; # starts a comment.
    /// </summary>
    public static void Play(GameManager gameManager, string script)
    {
        foreach (string line in script.Split('\n'))
        {
            List<string> words = line.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (words.Count == 0)
            {
                continue;
            }
            Vector2? touch = null;
            int touchAt = words.IndexOf("touch");
            if (touchAt > 0)
            {
                touch = new Vector2(float.Parse(words[touchAt + 1], CultureInfo.InvariantCulture), float.Parse(words[touchAt + 2], CultureInfo.InvariantCulture));
                words.RemoveRange(touchAt, 3);
            }
            int frames = (int)Math.Round(double.Parse(words[0], CultureInfo.InvariantCulture) / Time.fixedDeltaTime);
            for (int i = 0; i < frames; i++)
            {
                Engine.Step(words.Skip(1), touch);
                if (Math.Round(Engine.time / Time.fixedDeltaTime) % 50 == 0)
                {
                    Engine.output.WriteLine($"{Engine.time:0.00} status {gameManager.activePlayer.name} at {(Vector2)gameManager.activePlayer.transform.position}"
                        + $" ball {(gameManager.activeBall ? ((Vector2)gameManager.activeBall.transform.position).ToString() : "none")}"
                        + $" enemies {gameManager.enemyContainer.transform.childCount}");
                }
            }
        }
    }
}
