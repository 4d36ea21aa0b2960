/*
 * Tests in-play behaviour of the game scene: the waiting hint and meters, stage sequence and
 * weather, sideways and free movement, kicking and ball handling, goals, enemy waves, pausing, and
 * scenery objects. Each test starts with Game.Start. It drives the program with typed commands or
 * Engine steps, then reads state through Game helpers, sometimes by reflection on private fields.
 * Invulnerable keeps long loops from ending in death.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameSceneTests
{
    static void Invulnerable()
    {
        Engine.Do(() =>
        {
            // Attaches the unstoppable handler with a 1000-second duration, so enemies met during
            // long Until loops cannot end the run.
            var handler = Game.Player.gameObject.AddComponent<UnstopableCollisionHandler>();
            handler.Duration = 1000f;
            handler.CollisionEffect = Example.Scenes.prefabs["Smash"];
            handler.SFX = Example.Scenes.prefabs["UnstoppableSfx"];
        });
    }

    [Fact]
    public void HintShowsScores_FirstTouchStartsPlay_MetersCountOnlyWhilePlaying()
    {
        Game.Start();
        // The stored scores only reach the hint after the scene reload.
        PlayerPrefs.SetInt("best_score", 7);
        PlayerPrefs.SetInt("score", 4);
        Game.Reload();
        var screen = Game.Do("wait 1");
        Assert.Contains("view: HoldToPlay", screen);
        Assert.Contains("BestScore 7 | LastScore 4", screen);
        // No meters are counted while waiting; after the first touch, one second of play gives
        // about 3.
        Assert.Equal(0f, Game.Session.meters);

        screen = Game.Do("down 240 300");
        Assert.Contains("view: GameScreen", screen);
        Assert.Contains("SkinLabel Classic", screen);
        Game.Do("wait 1");
        Assert.InRange(Game.Session.meters, 2.5f, 3.5f);
    }

    [Fact]
    public void EmptyWhileWaiting_ShortOnce_ThenRegularStagesWithRepeatedSettingsWeatherAndTeams()
    {
        Game.Start();
        // Before the first touch, only empty stages appear, and at least two of them within 8
        // seconds.
        Game.Do("wait 8");
        var waiting = Game.All<Stage>().Select(s => s.name).ToList();
        Assert.True(waiting.Count >= 2 && waiting.All(n => n == "EmptyStage(Clone)"));

        Game.Play();
        Invulnerable();
        var seen = new List<Stage>();
        var field = Game.One<GameFieldController>();
        bool enemiesEarly = false, enemiesLater = false;
        // Each frame, records newly seen stages and checks weather against the current setting:
        // none on Grass, a Snow clone on Snowy. Enemies are expected only while the current stage
        // has a team. The loop stops once nine regular stages were seen, or after 120 seconds.
        Game.Until(() =>
        {
            seen.AddRange(Game.All<Stage>().Except(seen));
            var current = Game.Get<Stage>(field, "currentStage");
            var weather = Game.Get<GameObject>(field, "weatherVfx");
            if (current != null && current.FieldSetting.name == "Grass") Assert.Null(weather);
            if (current != null && current.FieldSetting.name == "Snowy") Assert.Equal("Snow(Clone)", weather.name);
            enemiesEarly |= current != null && current.Team == null && Game.All<EnemyController>().Count > 0;
            enemiesLater |= current != null && current.Team != null && Game.All<EnemyController>().Count > 0;
            return seen.Count(s => s.name == "RegularStage(Clone)") >= 9;
        }, 120f);

        // After the leading empty stages, one short stage comes first, then only regular ones.
        var names = seen.Select(s => s.name).SkipWhile(n => n == "EmptyStage(Clone)").ToList();
        Assert.Equal("ShortStage(Clone)", names[0]);
        Assert.All(names.Skip(1), n => Assert.Equal("RegularStage(Clone)", n));
        var settings = seen.Where(s => s.name == "RegularStage(Clone)").Select(s => s.FieldSetting.name).ToList();
        Assert.Equal("Grass", settings[0]);
        var runs = new List<int>();
        // Counts lengths of equal consecutive settings, starting from the second regular stage.
        // Example: Grass, Snowy, Snowy, Grass, Grass, Snowy gives runs 2, 2, 1. The last run is
        // dropped because the loop may stop partway through it.
        for (int i = 1; i < settings.Count; i++)
            if (i == 1 || settings[i] != settings[i - 1]) runs.Add(1); else runs[runs.Count - 1]++;
        Assert.All(runs.Take(runs.Count - 1), r => Assert.True(r >= 2));
        Assert.False(enemiesEarly);
        Assert.True(enemiesLater);
    }

    [Fact]
    public void DragMovesSideways_ClampedAndFollowed_DownSwipeKicks()
    {
        Game.Start();
        Game.Do("down 240 300");
        // A 100-pixel drag right settles the player near x 1; dragging to 540 is clamped at x 4.
        Game.Do("drag 340 300");
        Game.Do("wait 1");
        Assert.InRange(Game.Player.transform.position.x, 0.9f, 1.1f);
        Game.Do("drag 540 300");
        Game.Do("wait 3");
        Assert.Equal(4f, Game.Player.transform.position.x, 3);
        Game.Do("up 540 300");
        // Releasing after a drag does not kick, and the camera settles at x 2 while the player
        // stays at 4.
        Assert.True(Game.Player.HasBall());
        Game.Do("wait 1");
        Assert.Equal(2f, Camera.main.transform.position.x, 3);
        Game.Kick();
        Assert.False(Game.Player.HasBall());
    }

    [Fact]
    public void Anchor_ExponentialResponse_Clamped_InversionSavedAndFlippedOnGoalStages()
    {
        Game.Start();
        var anchor = Game.Player.GetComponent<PlayerAnchorController>();
        // Drags of 150 pixels are expected to give 2^1.5 − 1 ≈ 1.83, and drags of 300 pixels give
        // 3, the clamp. With inversion, a 100-pixel drag gives −1, and the setting is kept in the
        // static field.
        anchor.StartMove(new Vector2(200, 0));
        anchor.Move(new Vector2(350, 0));
        Assert.Equal(Mathf.Pow(2, 1.5f) - 1, Game.Get<float>(anchor, "hmovementSpeed"), 3);
        anchor.Move(new Vector2(500, 0));
        Assert.Equal(3f, Game.Get<float>(anchor, "hmovementSpeed"), 3);
        anchor.SetInversed(true);
        anchor.Move(new Vector2(300, 0));
        Assert.Equal(-1f, Game.Get<float>(anchor, "hmovementSpeed"), 3);
        Assert.True(PlayerAnchorController.inversedControll);

        Game.Start();
        Game.Play();
        Invulnerable();
        Assert.False(PlayerAnchorController.inversedControll);
        // In a fresh run inversion starts off and is expected to switch on within 40 seconds of
        // play, on a goal stage.
        Assert.True(Game.Until(() => PlayerAnchorController.inversedControll, 40f));
        Assert.True(Game.Player.GetComponent<PlayerAnchorController>().inversed);
    }

    [Fact]
    public void FreeMove_MovesToTheTouchAndKicksOnRelease_AlsoAtSmoothnessZero()
    {
        Game.Start(freeMove: true);
        var player = Game.Player.gameObject;
        Game.Do("down 340 300");
        Game.Do("wait 1");
        var camera = Camera.main.transform.position.x;
        Assert.InRange(camera, 1f, 2f);
        // In free-move mode the player sits about 2 units right of the camera for a touch at x
        // 340, with smoothing or without it; releasing the touch kicks.
        Assert.InRange(player.transform.position.x - camera, 1.8f, 2.2f);
        Game.Do("up 340 300");
        Assert.False(Game.Player.HasBall());

        Game.Start(freeMove: true);
        Example.Scenes.Set(Game.Player.GetComponent<PlayerFreeMoveController>(), "moveSmoothness", 0f);
        Game.Do("down 340 300");
        Game.Do("wait 1");
        Assert.InRange(Game.Player.transform.position.x - Camera.main.transform.position.x, 1.8f, 2.2f);
    }

    [Fact]
    public void KickSendsBallAhead_TimerCountsDown_NewBallComes_SpinFollowsSpeed()
    {
        Game.Start();
        Game.Play();
        Assert.True(Game.Player.HasBall());
        var ball = Game.Player.Ball;
        Game.Kick();
        Assert.Null(ball.transform.parent);
        // A kick detaches the ball with an upward speed of 13, and its spin animation runs at
        // speed/4. The next ball label counts down and is gone, with a new ball held, 3 seconds
        // after the kick.
        Assert.Equal(13f, ball.GetComponent<Rigidbody2D>().velocity.y, 3);
        var screen = Game.Do("wait 1");
        Assert.Equal(13f / 4f, ball.GetComponent<Animator>().speed, 3);
        Assert.Contains("NextBallLabel Next ball in 2", screen);
        Assert.False(Game.Player.HasBall());
        Assert.DoesNotContain("NextBall", Game.Do("wait 2"));
        Assert.True(Game.Player.HasBall());
    }

    [Fact]
    public void Ball_MissOnceWhenLeavingBounds_LooseBallPickedUp_ChargeSpawnWhileHolding()
    {
        Game.Start();
        Game.Play();
        Game.Kick();
        Game.Do("wait 2");
        // A ball leaving the field plays the miss sound exactly once.
        Assert.Single(Engine.Objects, g => g.name == "MissSfx(Clone)");

        // A loose ball spawned 1.5 units ahead is picked up within half a second.
        var loose = Game.Spawn("Ball", Game.Player.transform.position + new Vector3(0f, 1.5f));
        Game.Do("wait 0.5");
        Assert.Same(loose, Game.Player.Ball);

        Game.Start(freeMove: true);
        Game.Play();
        Assert.False(Game.Player.HasBall());
        // In free-move mode a new ball only comes after holding the touch long enough: 1 second is
        // too short, 2.1 seconds is enough.
        Game.Do("down 240 300");
        Game.Do("wait 1");
        Game.Do("up 240 300");
        Game.Do("wait 2");
        Assert.False(Game.Player.HasBall());
        Game.Do("down 240 300");
        Game.Do("wait 2.1");
        Assert.True(Game.Player.HasBall());
    }

    [Fact]
    public void BallInGoalScores_EffectsSorted_GoalAndBallLeave()
    {
        Game.Start();
        Game.Play();
        Invulnerable();
        GoalController goal = null;
        // Waits until a goal is less than 8 units ahead, so a straight kick reaches it.
        Assert.True(Game.Until(() => (goal = Game.All<GoalController>().FirstOrDefault()) != null && goal.transform.position.y - Game.Player.transform.position.y < 8f));
        var ball = Game.Player.Ball;
        Game.Kick();
        Assert.Contains("ScoreLabel 1", Game.Do("wait 1"));
        // Unity's null comparison is true for destroyed objects, so this checks that both the goal
        // and the ball were destroyed. The effects are expected at sorting orders 1000 and 1001.
        Assert.True(goal == null && ball == null);
        Assert.Equal(1000, Engine.Objects.Single(g => g.name == "GoalVFX(Clone)").GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Equal(1001, Engine.Objects.Single(g => g.name == "GoalLabel(Clone)").GetComponent<Canvas>().sortingOrder);
        Assert.Contains(Engine.Objects, g => g.name == "GoalDestroyEffect(Clone)");
    }

    [Fact]
    public void Goal_ScoresOnce_KeeperStaysBetweenItsPoints()
    {
        Game.Start();
        Game.Play();
        GoalController goal = null;
        Assert.True(Game.Until(() => (goal = Game.All<GoalController>().FirstOrDefault()) != null));
        var keeper = Game.One<GoalKeeperController>();
        var xs = new HashSet<float>();
        // Samples keeper x positions until one repeats after more than 100 distinct ones, or for 4
        // seconds. All must lie within ±1.2, with more than 10 distinct values to show it moves.
        Game.Until(() => !xs.Add(keeper.transform.localPosition.x) && xs.Count > 100, 4f);
        Assert.All(xs, x => Assert.InRange(x, -1.2f, 1.2f));
        Assert.True(xs.Count > 10);

        // Two balls dropped into the same goal score only once.
        Game.Spawn("Ball", goal.transform.position);
        Engine.Step();
        Game.Spawn("Ball", goal.transform.position);
        Engine.Step();
        Assert.Equal(1, Game.Session.score);
    }

    [Fact]
    public void WavesAtFreePoints_EnemiesWalkDownTurnToTargetAndLeave_BallHitKillsBoth()
    {
        Game.Start();
        Game.Play();
        Invulnerable();
        var seen = new Dictionary<EnemyController, (int frame, float x, float y)>();
        // Records the frame and position at which each enemy is first seen, until eight have
        // appeared or 60 seconds pass.
        Game.Until(() =>
        {
            foreach (var e in Game.All<EnemyController>().Where(e => !seen.ContainsKey(e)))
                seen[e] = (Engine.Frame, e.transform.position.x, e.transform.position.y);
            return seen.Count >= 8;
        }, 60f);
        // Enemies appear only at x −3, 0 or 3, and enemies appearing in the same frame never share
        // a lane.
        Assert.All(seen.Values, v => Assert.Contains(v.x, new[] { -3f, 0f, 3f }));
        Assert.All(seen.Values.GroupBy(v => v.frame), wave => Assert.Equal(wave.Count(), wave.Select(v => v.x).Distinct().Count()));
        // A side-lane enemy keeps walking down and is eventually destroyed.
        var walker = seen.Keys.Last(e => e != null && Mathf.Abs(e.transform.position.x) > 2f);
        var y = walker.transform.position.y;
        Engine.Run(0.5f);
        Assert.True(walker.transform.position.y < y);
        Assert.True(Game.Until(() => walker == null, 20f));

        var hunter = Game.Spawn("Runner", Game.Player.transform.position + new Vector3(1.5f, 2.5f));
        Engine.Run(0.5f);
        // A runner spawned right of and above the player turns within half a second so its up
        // vector points left, toward the player.
        Assert.True((hunter.transform.rotation * Vector3.up).x < -0.3f);

        Engine.Do(() => Object.Destroy(hunter));
        Game.Do("wait 3");
        // A kicked ball that hits an enemy destroys both and adds exactly one kill.
        var kills = Game.Session.enemiesKilled;
        var enemy = Game.Spawn("Stopper", Game.Player.transform.position + new Vector3(0f, 2f));
        var ball = Game.Player.Ball;
        Game.Kick();
        Game.Do("wait 0.5");
        Assert.True(enemy == null && ball == null);
        Assert.Equal(kills + 1, Game.Session.enemiesKilled);
    }

    [Fact]
    public void PauseButtonPausesPlay_TouchResumes_AppPauseDuringPlayOnlyPauses()
    {
        Game.Start();
        // Outside play, the pause and resume commands toggle the paused flag directly.
        Game.Do("pause");
        Assert.True(GameController.IsPaused);
        Game.Do("resume");
        Assert.False(GameController.IsPaused);

        Game.Play();
        // The pause button shows the pause screen, pauses recording and freezes the player. A
        // touch resumes both play and recording.
        Assert.Contains("view: PauseScreen", Game.Do("click PauseButton"));
        Assert.True(Everyplay.IsPaused());
        var y = Game.Player.transform.position.y;
        Game.Do("wait 1");
        Assert.Equal(y, Game.Player.transform.position.y);
        Assert.Contains("view: GameScreen", Game.Do("down 240 300"));
        Assert.True(Everyplay.IsRecording());
        Game.Do("up 240 300");

        // Pausing the app during play and resuming it leaves the game paused.
        Game.Do("pause");
        Game.Do("resume");
        Assert.True(GameController.IsPaused);
    }

    [Fact]
    public void FansShadowFootstepsStagesLeaveAndPersistentObjectsStay()
    {
        Game.Start();
        var fans = Engine.Objects.Where(g => g.name == "Fan").ToList();
        // At least one fan is inactive, and every active fan shows a sprite whose name starts with
        // Fan.
        Assert.Contains(fans, f => !f.activeSelf);
        Assert.All(fans.Where(f => f.activeSelf), f => Assert.StartsWith("Fan", f.GetComponent<SpriteRenderer>().sprite.name));

        Game.Play();
        Game.Do("drag 340 300");
        Game.Do("wait 0.5");
        var player = Game.Player.transform.position;
        // The shadow follows the player at an offset of (0.15, −0.15).
        Assert.Equal(player + new Vector3(0.15f, -0.15f), Game.One<SpriteShadow>().transform.position);
        var footsteps = Game.One<FootstepsSpawn>();
        footsteps.SpawnLeft();
        footsteps.SpawnRight();
        Assert.Equal(2, Game.Get<ParticleSystem>(footsteps, "particles").particleCount);

        var first = Game.All<Stage>().First();
        // The first stage is destroyed within 20 seconds of play.
        Assert.True(Game.Until(() => first == null, 20f));

        var controller = GameController.Instance;
        // A scene reload keeps the same GameController, and exactly two Music objects exist
        // afterwards.
        Game.Reload();
        Assert.Same(controller, GameController.Instance);
        Assert.Equal(2, Engine.Objects.Count(g => g.name == "Music"));
    }
}
