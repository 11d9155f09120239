/*
 * Tests the wave system end to end by driving scripted rounds through the Scene, Game and
 * EngineLoop helpers. They then inspect the ground's wave texture, the live wave list, pawn
 * heights, the GPU wave buffers and dispatch log, and the singletons made at bootstrap. Each fact
 * builds its own scene, with Scene.StartRound or EngineLoop.Load, before it plays any input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sheepsh;
using UnityEngine;
using Xunit;

public class WavesTests
{

    [Fact]
    public void The_ground_shows_the_summed_waves_which_die_after_their_lifetime()
    {
        Scene.StartRound();
        Material ground = GameObject.Find("Ground").GetComponent<MeshRenderer>().material;
        var texture = (Texture2D)ground.GetTexture("_WavesTex");
        Assert.Same(Waves.Instance.GetWavesTexture(), texture);
        Assert.Equal(6, ground.GetFloat("_WavesStrength"));
        Assert.Equal((64f, 64f), (Waves.Instance.WorldSize.x, Waves.Instance.WorldSize.y));
        // Checks every texel of the 128 by 128 texture for a red value of exactly 0.5, which is
        // what it holds before any wave spawns.
        Func<bool> flat = () => Enumerable.Range(0, 128 * 128).All(i => texture.GetPixel(i % 128, i / 128).r == 0.5f);
        Assert.True(flat());

        // The shepherd stands at x 0, z -10: texel (64, 44), stored transposed.
        Game.Play("1 AttackY0=1");
        Wave stomp = Scene.WaveList.Single();
        Assert.IsType<StandingWave>(stomp);
        Assert.Equal((64f, 44f), (stomp.Position.x, stomp.Position.y));
        var heights = new List<float>();
        // Texel (44, 64) is the shepherd's spot read transposed. Over 24 steps its height must
        // swing both above 0.6 and below 0.4, so the wave moves the ground both up and down from
        // 0.5.
        for (int i = 0; i < 24; i++, EngineLoop.Step()) heights.Add(texture.GetPixel(44, 64).r);
        Assert.True(heights.Max() > 0.6f && heights.Min() < 0.4f);
        // Two more played frames must outlast the stomp's lifetime, after which the wave list
        // empties and every texel is back at 0.5.
        Game.Play("2");
        Assert.Empty(Scene.WaveList);
        Assert.True(flat());

        Game.Play("1 AttackX0=1");
        Assert.IsType<SinWave>(Scene.WaveList.Single());
        // The combined Jumping and Scary flag matches no single handled type. The call must print
        // an error and spawn nothing, leaving only the SinWave.
        string output = Scene.Output(() => Waves.Instance.SpawnWaveFromType(Vector3.zero, Wave.Type.Jumping | Wave.Type.Scary, 1));
        Assert.Contains("Error: Enum value Jumping, Scary is not handled", output);
        Assert.Single(Scene.WaveList);
    }

    [Fact]
    public void Grounded_pawns_and_followers_ride_the_waves_and_pawns_in_the_air_do_not()
    {
        Scene.StartRound();
        Transform buoy = GameObject.Find("Buoy").transform;
        Transform shepherdPawn = Game.Characters[0].pawn;
        Transform[] sheepPawns = Game.Characters.Skip(1).Select(c => c.pawn).ToArray();

        // The shepherd jumps before attacking, so its pawn must keep a local height of 0.
        // Meanwhile the buoy and the sheep pawns must each move more than 0.1 from 0 at some step.
        Game.Play("10 Jump0=1");
        Game.Play("1 AttackX0=1");
        float buoyMove = 0, sheepMove = 0;
        for (int i = 0; i < 30; i++, EngineLoop.Step())
        {
            Assert.Equal(0, shepherdPawn.localPosition.y);
            buoyMove = Mathf.Max(buoyMove, Mathf.Abs(buoy.localPosition.y));
            sheepMove = sheepPawns.Aggregate(sheepMove, (move, pawn) => Mathf.Max(move, Mathf.Abs(pawn.localPosition.y)));
        }
        Assert.True(buoyMove > 0.1f && sheepMove > 0.1f);

        // After 150 more frames no wave is left, so the buoy and every pawn are back at a height
        // of 0.
        Game.Play("150");
        Assert.Equal(0, buoy.localPosition.y);
        Assert.All(Game.Characters, c => Assert.Equal(0, c.pawn.localPosition.y));
    }

    [Fact]
    public void The_GPU_waves_fill_their_buffers_and_dispatch_with_all_three_bound()
    {
        EngineLoop.Load(Game.BuildScene);
        var gpu = UnityEngine.Object.FindObjectOfType<WavesGPU>();
        var texture = (RenderTexture)GameObject.Find("WavesQuad").GetComponent<MeshRenderer>().material.mainTexture;
        Assert.Same(gpu.texture, texture);
        Assert.True(texture.width == 2048 && texture.height == 2048 && texture.enableRandomWrite && texture.IsCreated());

        Array waves = Scene.Field<ComputeBuffer>(gpu, "WaveCB").data;
        Assert.Equal(64, waves.Length);
        for (int i = 0; i < 64; i++)
        {
            float speed = Scene.Field<float>(waves.GetValue(i), "Speed");
            var position = Scene.Field<Vector2>(waves.GetValue(i), "Position");
            // Only the first 16 of the 64 slots are filled, with speeds from 5 to 40 and positions
            // inside the 2048 texture. The other slots keep a speed of 0.
            if (i < 16) Assert.True(speed >= 5 && speed <= 40 && position.x >= 0 && position.x <= 2048 && position.y >= 0 && position.y <= 2048);
            else Assert.Equal(0, speed);
        }
        // The pass buffer's Waves count must match the 16 filled slots.
        Assert.Equal(16f, Scene.Field<float>(Scene.Field<ComputeBuffer>(gpu, "PassCB").data.GetValue(0), "Waves"));

        ComputeShader shader = gpu.shader;
        // Three dispatches are logged in this order, and each has the pass buffer, the wave buffer
        // and the result texture bound.
        Assert.Equal(new[] { "1x1x1 PassBuffer WaveBuffer Result", "64x1x1 PassBuffer WaveBuffer Result", "256x256x1 PassBuffer WaveBuffer Result" },
            shader.dispatches.Select(d => $"{d.x}x{d.y}x{d.z} {string.Join(" ", d.bound)}"));
        Assert.Same(texture, shader.bound[(0, "Result")]);
        Assert.Same(Scene.Field<ComputeBuffer>(gpu, "WaveCB"), shader.bound[(0, "WaveBuffer")]);
    }

    [Fact]
    public void The_bootstrap_makes_the_missing_singletons_only_and_Escape_quits()
    {
        EngineLoop.Load(Game.BuildScene);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SheepManager>());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Waves>());

        Waves waves = null;
        SheepManager manager = null;
        // Waves and SheepManager objects exist before BuildScene runs, so the bootstrap must keep
        // them and add no second copy, yet still spawn 5 sheep.
        EngineLoop.Load(() =>
        {
            waves = new GameObject("Waves").AddComponent<Waves>();
            manager = new GameObject("SheepManager").AddComponent<SheepManager>();
            Game.BuildScene();
        });
        Assert.Same(waves, UnityEngine.Object.FindObjectsOfType<Waves>().Single());
        Assert.Same(manager, UnityEngine.Object.FindObjectsOfType<SheepManager>().Single());
        Assert.Equal(5, SheepManager.SheepList.Length);

        // Pressing Escape stops the engine loop.
        Game.Play("key Escape");
        Assert.False(EngineLoop.Running);
    }
}
