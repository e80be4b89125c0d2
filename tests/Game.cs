using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start command does: the example's scene, then the frames of an input
/// script, with the printed lines kept for the test to read.
/// </summary>
static class Game
{
    public static StringWriter Output;

    public static GameManager Start(string script)
    {
        Output = new StringWriter();
        Engine.output = Output;
        GameManager game = Scene.Build();
        Program.Play(game, script);
        return game;
    }

    public static string Play(GameManager game, string script)
    {
        Program.Play(game, script);
        return Output.ToString();
    }

    /// <summary>
    /// The game times of the printed lines that hold the text.
    /// </summary>
    public static List<float> Times(string text)
    {
        return Output.ToString().Split('\n').Where(line => line.Contains(text))
            .Select(line => float.Parse(line.Split(' ')[0], CultureInfo.InvariantCulture)).ToList();
    }

    /// <summary>
    /// Starts a round and runs it with the keys held until the first touch of the ball.
    /// </summary>
    public static GameManager UntilFirstTouch(string held)
    {
        GameManager game = Start("");
        while (Times("sound playerTouchSound").Count == 0)
        {
            Program.Play(game, "0.02 " + held);
        }
        return game;
    }

    public static void Near(Vector2 expected, Vector3 actual, float within = 0.01f)
    {
        Assert.True(((Vector2)actual - expected).magnitude < within, $"expected {expected}, got {(Vector2)actual}");
    }

    public static T Spawn<T>(GameManager game, T prefab, Vector2 position) where T : Enemy
    {
        T enemy = Object.Instantiate(prefab, game.enemyContainer.transform);
        enemy.transform.position = position;
        enemy.gameManager = game;
        enemy.GetComponent<Explosive>().gameManager = game;
        return enemy;
    }

    public static List<T> All<T>(Transform root)
    {
        var found = root.GetComponents<T>().ToList();
        foreach (Transform child in root)
        {
            found.AddRange(All<T>(child));
        }
        return found;
    }
}
