/*
 * Xunit tests of sheep behaviour: closing in on a buddy, keeping off the shepherd, the scary
 * wave's shove and the recovery after it, the stomp's launch, timed bleating, and launches from a
 * click on the ground. Each test loads the scene and places sheep with Scene.Put. It then steps
 * the engine with Game.Play or EngineLoop.Step and checks velocities, positions, animator flags
 * and recorded sounds. Times assume a step of 0.02 s, so most bounds leave a step or so of slack.
 */
using System.Collections.Generic;
using System.Linq;
using Sheepsh;
using UnityEngine;
using Xunit;

public class SheepTests
{
    /// <summary>
    /// Gives the velocity's angle above the horizontal in degrees, from Atan2 of its vertical and
    /// horizontal parts. A velocity of 1.8 up and 1 across gives about 61.
    /// </summary>
    static float Elevation(string name)
    {
        Vector3 velocity = Scene.Get<CharacterMovement>(name).GetVelocity();
        return (float)(System.Math.Atan2(velocity.y, velocity.GetHorizontalMagnitude()) * 180 / System.Math.PI);
    }

    /// <summary>
    /// Distance between two characters on the ground plane, ignoring height.
    /// </summary>
    static float Apart(string a, string b) => (Scene.Character(a).transform.position - Scene.Character(b).transform.position).GetHorizontalMagnitude();

    [Fact]
    public void Sheep_close_in_on_their_buddy_and_keep_off_the_shepherd()
    {
        Scene.StartRound();
        // reach is 1.4 times the larger buddy distance of Sheep1 and Sheep2. Sheep2 starts that
        // far off, so it must close in by at least 0.3 m within 100 steps.
        float reach = Enumerable.Range(1, 2).Max(i => Scene.Field<float>(Scene.Get<SheepController>("Sheep" + i), "BuddyTargetDist")) * 1.4f;
        Scene.Put("Sheep1", -15, 10);
        Scene.Put("Sheep2", -15 + reach, 10);
        // Sheep3 starts close by the shepherd's start at z -10 and must be more than 3 m away
        // after the steps. Sheep4 and Sheep5 are far off to the side.
        Scene.Put("Sheep3", 2, -10);
        Scene.Put("Sheep4", 15, 10);
        Scene.Put("Sheep5", 17, 10);

        Game.Play("100");
        Assert.True(Apart("Sheep1", "Sheep2") < reach - 0.3f);
        Assert.True(Apart("Sheep3", "Shepherd") > 3);

        // A lone sheep has no buddy, and still keeps off the shepherd.
        string output = Scene.Output(() =>
        {
            EngineLoop.Load(() =>
            {
                Game.BuildScene();
                // The other four sheep are hidden while the scene is built, so Sheep1 is alone
                // with no buddy.
                for (int i = 2; i <= 5; i++) Scene.Character("Sheep" + i).SetActive(false);
            });
            Game.Play("1 Jump0=1");
            Game.Play("60");
            // Placed near the shepherd, the lone sheep must still move beyond 3 m of it, without
            // any exception printed.
            Scene.Put("Sheep1", 1, -10);
            Game.Play("50");
        });
        Assert.DoesNotContain("Exception", output);
        Assert.True(Apart("Sheep1", "Shepherd") > 3);
    }

    [Fact]
    public void A_scary_wave_shoves_the_sheep_it_reaches_until_a_second_after_the_last_shove()
    {
        Scene.StartRound();
        Scene.Put("Sheep1", 0, -6);
        Scene.Put("Sheep2", 15, -10);
        var sheep = Scene.Get<CharacterMovement>("Sheep1");

        // X makes the swoosh, a scary wave at (0, 0, -10). Sheep1, 4 m from that point, is in
        // reach; Sheep2 at 15 m is not and must never lose control.
        Game.Play("1 AttackX0=1");
        float lastShove = 0, back = 0;
        // Before each step the time is noted whenever Sheep1 is inside a scary wave. While the
        // sheep is out of control it must be in the air, and the first step back in control ends
        // the loop, within 150 steps.
        for (int i = 0; i < 150 && back == 0; i++)
        {
            if (Waves.Instance.GetFirstAffectingWaveOfType(sheep.transform.position, Wave.Type.Scary) != null) lastShove = Time.time;
            EngineLoop.Step();
            if (sheep.OutOfControl) Assert.True(sheep.GetComponentInChildren<Animator>().GetBool("InAir"));
            else if (lastShove > 0) back = Time.time;
            Assert.False(Scene.Get<CharacterMovement>("Sheep2").OutOfControl);
        }
        Assert.True(sheep.transform.position.z > -5);
        // Control returns about a second after the last shove: 0.98 to 1.06 allows one step early
        // and three late.
        Assert.InRange(back - lastShove, 0.98f, 1.06f);

        // In control again, it brakes back under its top speed and steers.
        Game.Play("10");
        Assert.True(sheep.GetVelocity().GetHorizontalMagnitude() < 4.5f);
    }

    [Fact]
    public void A_stomp_launches_the_grounded_sheep_near_it_highest_at_the_centre()
    {
        Scene.StartRound();
        // Sheep1 is 2 m, Sheep2 10 m and Sheep3 18 m from the stomp at z -10. Sheep4 hangs 10 m
        // up, off the ground.
        Scene.Put("Sheep1", 0, -8);
        Scene.Put("Sheep2", 0, 0);
        Scene.Put("Sheep3", -18, -10);
        Scene.Character("Sheep4").transform.position = new Vector3(5, 10, -10);
        Scene.Put("Sheep5", -20, 10);
        EngineLoop.Step();

        Game.Play("1 AttackY0=1");
        // Sheep4 was airborne, so the stomp does not launch it and it is still falling.
        Assert.True(Scene.Get<CharacterMovement>("Sheep4").GetVelocity().y < 0);
        // 2 m from the stomp of radius 15 the launch rises at about 61 degrees.
        Assert.InRange(Elevation("Sheep1"), 58, 63);
        var peaks = new Dictionary<string, float>();
        // Over 250 steps, 5 s, each character's highest y is recorded; the first value compared is
        // 0 from GetValueOrDefault.
        for (int i = 0; i < 250; i++)
        {
            EngineLoop.Step();
            foreach (var (body, _) in Game.Characters) peaks[body.name] = Mathf.Max(peaks.GetValueOrDefault(body.name), body.transform.position.y);
        }
        // The nearer Sheep1 rises higher than Sheep2 at 10 m. Sheep3, outside the radius of 15,
        // never leaves the height of 0.53 that Put gives.
        Assert.True(peaks["Sheep1"] > 10 && peaks["Sheep2"] > 0.6f);
        Assert.True(peaks["Sheep1"] > peaks["Sheep2"]);
        Assert.Equal(0.53f, peaks["Sheep3"], 2);
        Scene.AssertAllGrounded();
    }

    [Fact]
    public void Sheep_bleat_a_clip_of_their_list_every_min_to_max_seconds()
    {
        // The scene is only loaded, not started, so bleating is tested on the start screen.
        // Sheep2's empty clip list must keep it silent.
        EngineLoop.Load(Game.BuildScene);
        Scene.Get<SheepAudioScript>("Sheep2").bleating = new AudioClip[0];
        var bleats = Scene.Get<SheepAudioScript>("Sheep1").bleating;
        var played = Scene.Get<AudioSource>("Sheep1").played;
        // times starts at 0, so the first bleat is measured from the load. An entry is added for
        // each step in which Sheep1's source gained a clip.
        var times = new List<float> { 0 };
        for (int i = 0; i < 1500; i++)
        {
            int count = played.Count;
            EngineLoop.Step();
            if (played.Count > count) times.Add(Time.time);
        }
        Assert.InRange(times[1], 0, 9.02f);
        // Gaps between bleats must lie within 4 to 9 s, with a step of slack each side. In 1500
        // steps, 30 s, that gives at least three bleats.
        Assert.All(times.Skip(1).Zip(times.Skip(2), (a, b) => b - a), gap => Assert.InRange(gap, 3.98f, 9.02f));
        Assert.True(times.Count > 3);
        Assert.All(played, clip => Assert.Contains(clip, bleats));
        Assert.Empty(Scene.Get<AudioSource>("Sheep2").played);
    }

    [Fact]
    public void A_click_on_the_ground_launches_the_sheep_near_the_hit_and_a_click_at_the_sky_nothing()
    {
        Scene.StartRound();
        Scene.Put("Sheep1", 1, -1.75f);
        Scene.Put("Sheep2", 8, -1.75f);
        Scene.Put("Sheep3", -15, 10);
        Scene.Put("Sheep4", 15, 10);
        Scene.Put("Sheep5", -15, -20);

        // The stub's screen origin is the bottom left, so y 1000 of 1080 aims far above the
        // centre, at the sky, and must launch nothing.
        Game.Play("click 960 1000");
        Scene.AssertAllGrounded();

        // The screen's centre hits the ground near Sheep1 at (1, -1.75). Sheep2, 7 m further along
        // x, stays grounded.
        Game.Play("click 960 540");
        Assert.True(Scene.Get<CharacterMovement>("Sheep1").isFalling());
        Assert.True(Scene.Get<CharacterMovement>("Sheep2").isGrounded());
        float peak = 0;
        // Over 100 steps, 2 s, Sheep1 must peak between 7 and 8 m.
        for (int i = 0; i < 100; i++, EngineLoop.Step()) peak = Mathf.Max(peak, Scene.Character("Sheep1").transform.position.y);
        Assert.InRange(peak, 7, 8);
    }
}
