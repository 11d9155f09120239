/*
 * Xunit tests that drive a whole round through the start, play and end screens with Game.Play, and
 * read the results from the scene's UI Text components, recorded sounds and goal objects. Each
 * test first builds a fresh scene with EngineLoop.Load or Scene.StartRound, because the engine
 * state is static and shared. The timings rest on a step of 0.02 seconds, which the goal test
 * measures on the timer.
 */
using System.Linq;
using Sheepsh;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests
{
    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    [Fact]
    public void A_on_the_start_screen_starts_the_round()
    {
        string output = Scene.Output(() =>
        {
            EngineLoop.Load(Game.BuildScene);
            // One sheep starts resting on the ground, out of the landing stomp's reach.
            Scene.Character("Sheep1").transform.position = new Vector3(-20, 0.5f, 10);
            Game.Play("10");
            // Ten steps with no press leave the round unstarted, with no play canvas and no sound
            // from the shepherd.
            Assert.Equal(GameState.Start, StartScreen.Instance.GetState());
            Assert.Null(GameObject.Find("Canvas"));
            Assert.Empty(Scene.Get<AudioSource>("Shepherd").played);

            Game.Play("1 Jump0=1");
            Assert.Equal(GameState.Playing, StartScreen.Instance.GetState());
            Assert.Null(GameObject.Find("GameStateCanvas_Start"));
            Assert.NotNull(GameObject.Find("FinishLocation"));
            // After the press and these steps, 51 steps of 0.02 s have passed. The timer starts at
            // 30, so 30 - 1.02 = 28.98, which it shows as 28.
            Game.Play("50");
            Assert.Equal("Score: 0", Text("SheepCounter"));
            Assert.Equal("Timer: 28", Text("Timer"));
            Scene.AssertAllGrounded();

            // The shepherd starts at z -10, so pushing the stick up for 25 steps must carry it
            // forward past -7.
            Game.Play("25 Vertical0=1");
            Assert.True(Scene.Character("Shepherd").transform.position.z > -7);
        });
        // Any output that contains the word Exception fails the test, even when every assert
        // passed.
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void Sheep_in_the_goal_score_and_add_time_and_one_leaving_lowers_the_count()
    {
        Scene.StartRound();
        var goal = UnityEngine.Object.FindObjectOfType<FinishLocation>();
        var timer = UnityEngine.Object.FindObjectOfType<UITimer>();
        var sounds = GameObject.Find("SheepCounter").GetComponent<AudioSource>().played;
        // The timer's private _Timer field is read by reflection to measure what the goal adds.
        float timeLeft = Scene.Field<float>(timer, "_Timer");

        Scene.Put("Sheep1", 0, 8);
        Game.Play("1");
        // A sheep that reaches the goal is hidden, and the goal's first static sheep is shown in
        // its place.
        Assert.False(Scene.Character("Sheep1").activeSelf);
        Assert.True(goal._StaticSheep[0].activeSelf);
        // One step after the sheep enters, the timer has gained 5 seconds and lost one 0.02 s
        // step, checked to three decimals.
        Assert.Equal(timeLeft + 5 - 0.02f, Scene.Field<float>(timer, "_Timer"), 3);
        Game.Play("25");
        Assert.Equal("Score: 1000", Text("SheepCounter"));
        Assert.Equal("score-up", sounds.Last().name);

        // A second sheep comes in, and is made to leave again at once.
        Scene.Put("Sheep2", 1, 8);
        Game.Play("1");
        Assert.True(goal._StaticSheep[1].activeSelf);
        // Sheep2 was hidden on entering, like Sheep1, so it is shown again before being moved out
        // of the goal to z -2.
        Scene.Character("Sheep2").SetActive(true);
        Scene.Put("Sheep2", 1, -2);
        Game.Play("1");
        // Leaving hides the second static sheep, keeps the first and plays score-down, and the
        // score is back to one sheep's 1000.
        Assert.False(goal._StaticSheep[1].activeSelf);
        Assert.True(goal._StaticSheep[0].activeSelf);
        Assert.Equal("score-down", sounds.Last().name);
        Game.Play("25");
        Assert.Equal("Score: 1000", Text("SheepCounter"));

        // The next sheep takes the freed second slot, so the goal shows two sheep again and the
        // score is 2000.
        Scene.Put("Sheep3", -1, 8);
        Game.Play("25");
        Assert.True(goal._StaticSheep[1].activeSelf);
        Assert.Equal("Score: 2000", Text("SheepCounter"));
    }

    [Fact]
    public void When_the_timer_runs_out_the_end_screen_shows_the_score()
    {
        Scene.StartRound();
        Scene.Put("Sheep1", 0, 8);
        // With 0.02 s a step, the 61 steps of StartRound and these 1000 make 21.22 s. The sheep
        // added 5 s, so 30 + 5 - 21.22 = 13.78, shown as 13.
        Game.Play("1000");
        Assert.Equal("Timer: 13", Text("Timer"));

        // 760 more steps bring the total to 36.42 s, past the 35 s the round had, so it ends.
        Game.Play("760");
        Assert.Equal(GameState.End, StartScreen.Instance.GetState());
        Assert.Null(GameObject.Find("Canvas"));
        Assert.Null(GameObject.Find("FinishLocation"));
        Assert.Equal(new[] { "Time's up!", "Score : 1000" }, GameObject.Find("GameStateCanvas_End").GetComponentsInChildren<Text>().Select(t => t.text));
    }

    [Fact]
    public void A_on_the_end_screen_starts_afresh()
    {
        Scene.StartRound();
        Scene.Put("Sheep1", 0, 8);
        // 1861 steps make 37.22 s, past the round's 35 s, so the end screen is up.
        Game.Play("1800");
        var oldScreen = StartScreen.Instance;
        var oldWaves = Waves.Instance;

        // Pressing A on the end screen loads a new scene: a new StartScreen, the old Waves
        // destroyed so it compares equal to null, and all five sheep active again.
        Game.Play("1 Jump0=1");
        Assert.Equal(GameState.Start, StartScreen.Instance.GetState());
        Assert.NotSame(oldScreen, StartScreen.Instance);
        Assert.True(oldWaves == null && Waves.Instance != null);
        Assert.Equal(5, SheepManager.SheepList.Count(s => s.gameObject.activeInHierarchy));
        // A step with the button up comes between the presses, so the second press counts as a new
        // one and starts play.
        Game.Play("1");
        Game.Play("1 Jump0=1");
        Assert.Equal(GameState.Playing, StartScreen.Instance.GetState());
        Assert.Equal("Score: 0", Text("SheepCounter"));
        Assert.Equal("Timer: 30", Text("Timer"));
        // SheepManager.Instance must point at the new scene's manager, not the one from before.
        Assert.Same(SheepManager.Instance, UnityEngine.Object.FindObjectOfType<SheepManager>());
    }
}
