/*
 * Xunit tests of the shepherd: stick movement relative to the camera and against a wall, the jump
 * and its landing, and the X, Y and B buttons with their cooldown. Each test starts a round and
 * drives input through Game.Play. It then reads the shepherd's CharacterMovement, the Animator
 * under it, its recorded sounds and the list inside Waves.
 */
using System.Collections.Generic;
using System.Linq;
using Sheepsh;
using UnityEngine;
using Xunit;

public class ShepherdTests
{
    static GameObject Shepherd => Scene.Character("Shepherd");
    static CharacterMovement Movement => Scene.Get<CharacterMovement>("Shepherd");
    static Animator Animator => Shepherd.GetComponentInChildren<Animator>();

    [Fact]
    public void The_stick_moves_it_relative_to_the_camera_up_to_max_speed_and_a_wall_stops_it()
    {
        Scene.StartRound();
        // Yaw 90 turns the camera's forward to +x and its left to +z. Stick up must therefore move
        // the shepherd along x with z unchanged.
        Camera.main.transform.localRotation = Quaternion.Euler(30, 90, 0);
        Game.Play("50 Vertical0=1");
        Vector3 position = Shepherd.transform.position;
        Assert.True(position.x > 5);
        Assert.Equal(-10, position.z, 3);
        // After 50 steps the shepherd runs at its top speed of 10, the animator's Speed matches,
        // and it faces yaw 90.
        Assert.Equal(10, Movement.GetVelocity().GetHorizontalMagnitude(), 3);
        Assert.Equal(10, Animator.GetFloat("Speed"), 3);
        Assert.Equal(90, Shepherd.transform.eulerAngles.y, 0);

        Game.Play("5");
        // Five steps without input bring it fully to rest.
        Assert.Equal(Vector3.zero, Movement.GetVelocity());

        // Up and left of the turned camera: into the wall at x 32, then along it.
        Game.Play("200 Vertical0=1 Horizontal0=-1");
        position = Shepherd.transform.position;
        Assert.InRange(position.x, 31.4f, 31.5f);
        Assert.True(position.z > 10);
        Assert.True(Movement.isGrounded());
    }

    [Fact]
    public void Jump_rises_about_JumpHeight_once_and_lands_with_sounds_and_the_land_action()
    {
        Scene.StartRound();
        var sounds = Shepherd.GetComponent<AudioSource>().played;
        // Sounds from the round's start are cleared, so only the jump's sounds are compared.
        sounds.Clear();
        float ground = Shepherd.transform.position.y, peak = ground;
        Game.Play("1 Jump0=1");
        // Jump is held every step until the shepherd is grounded again, at most 200 steps, while
        // the highest y is tracked.
        for (int i = 0; i < 200 && !Movement.isGrounded(); i++)
        {
            Game.Play("1 Jump0=1");
            peak = Mathf.Max(peak, Shepherd.transform.position.y);
            if (i == 5) Assert.True(Animator.GetBool("InAir") && Animator.GetBool("Jump"));
        }
        // It must rise 5 m, give or take 0.2, and play hup, thud and grunt in that order.
        Assert.InRange(peak - ground, 4.8f, 5.2f);
        Assert.Equal(new[] { "hup", "thud", "grunt" }, sounds.Select(s => s.name));
        // Hit1 is set through SetTrigger, which the stub's Animator never clears, so GetBool still
        // reads it after the landing.
        Assert.True(Animator.GetBool("Hit1"));
        Assert.Equal(Wave.Type.Jumping, Scene.WaveList.Single().WaveType);

        // Held on, the button does not jump again.
        Game.Play("50 Jump0=1");
        Assert.True(Movement.isGrounded());
        Assert.False(Animator.GetBool("InAir"));
    }

    [Fact]
    public void There_is_no_jump_where_gravity_does_not_pull_down()
    {
        Scene.StartRound();
        // Physics.gravity is static and shared by every test, so it is put back to the stub's
        // starting value even when an assert fails.
        Physics.gravity = Vector3.zero;
        try
        {
            Game.Play("1 Jump0=1");
            Assert.True(Movement.isGrounded());
            Assert.False(Animator.GetBool("Jump"));
        }
        finally
        {
            Physics.gravity = new Vector3(0, -9.81f, 0);
        }
    }

    [Fact]
    public void Buttons_run_their_actions_once_per_cooldown()
    {
        Scene.StartRound();
        var actions = new List<ShepherdPlayer.EShepherdAction>();
        // Each action the shepherd runs is recorded through its OnAction event.
        Shepherd.GetComponent<ShepherdPlayer>().OnAction += actions.Add;
        Scene.Put("Sheep1", 0, -5);
        Scene.Put("Sheep2", 20, -10);

        Game.Play("1 AttackX0=1");
        // The empty step lets go of X, so the second X is a fresh press and only the cooldown can
        // refuse it. The B press adds no action either.
        Game.Play("1");
        Game.Play("1 AttackX0=1");
        Game.Play("1 AttackB0=1");
        Assert.Equal(new[] { ShepherdPlayer.EShepherdAction.Swoosh }, actions);
        Assert.True(Animator.GetBool("Hit2"));
        Wave swoosh = Scene.WaveList.Single();
        Assert.Equal(Wave.Type.Scary, swoosh.WaveType);
        Assert.Equal(new Vector3(0, 0, -10), swoosh.WorldPosition);

        // After 50 steps the stomp on Y runs. Sheep1, 5 m away, is launched, while Sheep2, 20 m
        // away and beyond the radius of 15, stays grounded.
        Game.Play("50");
        Game.Play("1 AttackY0=1");
        Assert.Equal(ShepherdPlayer.EShepherdAction.Stomp, actions.Last());
        Assert.True(Animator.GetBool("Hit1"));
        Assert.Equal(Wave.Type.Jumping, Scene.WaveList.Single().WaveType);
        Assert.True(Scene.Get<CharacterMovement>("Sheep1").isFalling());
        Assert.True(Scene.Get<CharacterMovement>("Sheep2").isGrounded());
    }
}
