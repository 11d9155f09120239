using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Sheepsh;
using UnityEngine;
using Xunit;

// The stand-in is static like Unity: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scene as a player would.</summary>
static class Scene
{
    /// <summary>
    /// Loads the scene, presses A on the start screen, lets everyone land and the landing stomp's
    /// cooldown pass.
    /// </summary>
    public static void StartRound()
    {
        EngineLoop.Load(Game.BuildScene);
        Game.Play("1 Jump0=1");
        Game.Play("60");
    }

    public static GameObject Character(string name) => Game.Characters.First(c => c.body.name == name).body;

    public static T Get<T>(string name) => Character(name).GetComponent<T>();

    public static List<Wave> WaveList => Field<List<Wave>>(Waves.Instance, "WavesList");

    public static void AssertAllGrounded() =>
        Assert.All(Game.Characters, c => Assert.True(c.body.GetComponent<CharacterMovement>().isGrounded()));

    /// <summary>Puts a character on the ground at x, z.</summary>
    public static void Put(string name, float x, float z) => Character(name).transform.position = new Vector3(x, 0.53f, z);

    /// <summary>What the stand-in and the example print while play runs.</summary>
    public static string Output(Action play)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            play();
        }
        finally
        {
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        }
        return output.ToString();
    }

    public static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
}
