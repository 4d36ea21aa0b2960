/*
 * Checks how a run ends: saved score and totals, the delayed death screen, continuing after a
 * rewarded ad with its countdown, and the results screen with sharing, the rate prompt and
 * interstitials. Each test starts from Game.Start, which resets statics and seeds Random. It then
 * drives the program with typed commands and asserts on the returned screen text, setting session
 * values inside Engine.Do.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class EndTests
{
    [Fact]
    public void EnemyKillsPlayer_StatsSaved_DeathScreenOnceBallsSettle()
    {
        Game.Start();
        Game.Play();
        Game.Do("wait 2");
        // The score is set directly rather than by scoring a goal, so every saved value below can
        // be checked against 3.
        Engine.Do(() => GameSessionController.Instance.Score = 3);
        Game.Kick();
        Game.Die();
        Assert.True(Game.Player.IsDead);
        Assert.Equal(3, PlayerPrefs.GetInt("score"));
        Assert.Equal(3, PlayerStat.BestScore);
        Assert.Equal(3, PlayerStat.ScoreTotal);
        // Play adds about 3 meters per second (see the meter check in GameSceneTests), so just
        // over two seconds of play lands between 6 and 7.
        Assert.InRange(PlayerStat.TravelMeters, 6f, 7f);
        // The death screen stays away for the first 2 seconds after death and shows within the
        // next 1.5, giving the kicked ball time to settle.
        Assert.DoesNotContain("DeathScreen", Game.Do("wait 2"));
        Assert.Contains("view: DeathScreen", Game.Do("wait 1.5"));
    }

    [Fact]
    public void ContinueAfterRewardedAd_CountsDown_ResumesWithScoreAndFieldKept()
    {
        Game.Start();
        Game.Play();
        Engine.Do(() => GameSessionController.Instance.Score = 2);
        Game.Die();
        Assert.Contains("Countdown 10", Game.Do("wait 0.6"));
        // Reads, by reflection, the field setting of the stage current at death, to compare with
        // the single live stage after the continue.
        var setting = Game.Get<Stage>(Game.One<GameFieldController>(), "currentStage").FieldSetting;
        Assert.Contains("rewarded ad watched", Game.Do("click Continue"));
        Assert.Contains("Countdown 3", Game.Do("wait 0.5"));
        Assert.Equal(setting, Game.All<Stage>()[0].FieldSetting);
        Assert.Contains("Countdown 2", Game.Do("wait 1"));
        Assert.Contains("Countdown GO!", Game.Do("wait 1"));
        var screen = Game.Do("wait 1");
        Assert.Contains("view: GameScreen", screen);
        Assert.Contains("ScoreLabel 2", screen);
    }

    [Fact]
    public void Continue_TwiceAtMost_OnlyWithAnAdReady_CountdownTimesOutOrBackGivesUp()
    {
        Game.Start();
        // Two continues in a row both succeed, each followed by a 4-second wait for the countdown
        // to finish.
        for (int i = 0; i < 2; i++)
        {
            Game.Play();
            Game.Die();
            Assert.Contains("view: DeathScreen", Game.Do("wait 0.6"));
            Game.Do("click Continue");
            Game.Do("wait 4");
        }
        // A third death offers no continue and goes straight to results.
        Game.Die();
        Assert.Contains("view: ResultsScreen", Game.Do("wait 0.6"));

        Game.Start();
        Game.Play();
        // Calling ShowRewardedAd with an empty callback beforehand makes this death also go
        // straight to results.
        HayZapObject.ShowRewardedAd(watched => { });
        Game.Die();
        Assert.Contains("view: ResultsScreen", Game.Do("wait 0.6"));

        Game.Start();
        Game.Play();
        Game.Die();
        string shown = null;
        // Steps until the countdown first appears, so the 9.3 s and 0.8 s waits count from its
        // start: it reaches 1, then times out to results.
        Game.Until(() => (shown = Example.Program.Screen()).Contains("Countdown "));
        Assert.Contains("Countdown 10", shown);
        Assert.Contains("Countdown 1", Game.Do("wait 9.3"));
        Assert.Contains("view: ResultsScreen", Game.Do("wait 0.8"));

        Game.Start();
        Assert.Contains("view: ResultsScreen", Game.Finish(1));
    }

    [Fact]
    public void ResultsShowScoreBestAndBadge_SharesScoreAndReplay_ContinueStartsANewGame()
    {
        Game.Start();
        // A best of 2 is stored before the reload; finishing with 3 beats it, so the results show
        // Best 3 and the badge.
        PlayerPrefs.SetInt("best_score", 2);
        Game.Reload();
        var screen = Game.Finish(3);
        Assert.Contains("Score 3 | Best 3", screen);
        Assert.Contains("NewBestLabel New best!", screen);

        screen = Game.Do("click Share");
        Assert.Contains("startActivity", screen);
        Assert.Contains("I just scored 3 in ", screen);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "screenshot.png")));
        Assert.Contains("Replay: sharing dialog, score 3", Game.Do("click ShareReplay"));
        Game.Do("click Continue");
        Assert.Contains("view: HoldToPlay", Game.Do("wait 0.1"));
    }

    [Fact]
    public void Results_RatePromptForFiveOrNewBest_NeverOnceRated_BadgeOnlyForNewBest()
    {
        Game.Start();
        // A first run of 5 is a new best, so Continue brings the rate prompt, and Rate opens the
        // store page. A later 6 is also a new best, but the prompt does not return once rated, and
        // a score of 1 shows no badge.
        Assert.Contains("New best!", Game.Finish(5));
        Assert.Contains("view: RateScreen", Game.Do("click Continue"));
        Assert.Contains("OpenURL: market://details?id=", Game.Do("click Rate"));
        Assert.Contains("view: HoldToPlay", Game.Do("wait 0.1"));

        Game.Finish(6);
        Assert.DoesNotContain("RateScreen", Game.Do("click Continue"));
        Game.Do("wait 0.1");
        Assert.DoesNotContain("New best!", Game.Finish(1));
    }

    [Fact]
    public void Results_InterstitialAfterTwoRuns_ThenAfterFiveRunsWithout()
    {
        // Game.Start sets adsCounter to 3, and the interstitial is expected at run 3 and next at
        // run 9, after five runs without one.
        Game.Start();
        var shown = new List<int>();
        for (int run = 1; run <= 9; run++)
        {
            Game.Finish(1);
            if (Game.Do("click Continue").Contains("interstitial shown")) shown.Add(run);
            Game.Do("wait 0.1");
        }
        Assert.Equal(new[] { 3, 9 }, shown);
    }
}
