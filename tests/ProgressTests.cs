/*
 * Exercises the game's progress tracking through a driver that starts, finishes and reloads
 * sessions: player statistics and goal streaks, achievement reporting to the social platform, the
 * leaderboard button and the skin shop. Each test begins with Game.Start. It then either drives
 * the UI with text commands such as "click Shop" and searches the returned screen dump for
 * strings, or sets PlayerStat and PlayerPrefs values directly. Achievement state is read from the
 * session controller's private localAchievements array, so the index-based assertions depend on
 * its order.
 */
using FootballHero;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class ProgressTests
{
    /// <summary>
    /// In-memory IAchievement used to hand NeedsUpdate a remote record; completed follows
    /// percentCompleted reaching 100, and ReportProgress does nothing.
    /// </summary>
    sealed class Remote : IAchievement
    {
        public string id { get; set; }
        public double percentCompleted { get; set; }
        public bool completed { get { return percentCompleted >= 100; } }
        public void ReportProgress(System.Action<bool> callback) { }
    }

    /// <summary>
    /// Looks the field up by name on every access, so it reads whichever controller instance is
    /// current after Start or Reload.
    /// </summary>
    static Achievement[] Achievements { get { return Game.Get<Achievement[]>(GameSessionController.Instance, "localAchievements"); } }

    [Fact]
    public void GamesPlayedAndGoalStreaksWithTheirMaxima()
    {
        Game.Start();
        // A reload between games means every counter checked below must survive persistence, not
        // just live in memory.
        foreach (var score in new[] { 8, 9, 2, 3 })
        {
            Game.Finish(score);
            Game.Reload();
        }
        Assert.Equal(4, PlayerStat.GamesPlayed);
        // Maxima: 8 and 9 form a run of two games of at least 3 and of at least 7 goals, and no
        // game reaches 15.
        Assert.Equal((2, 2, 0), (PlayerStat.Goals3Row, PlayerStat.Goals7Row, PlayerStat.Goals15Row));
        // Current runs: the game of 2 broke both, then 3 restarts the three-goal run at 1 while
        // the seven-goal run stays 0.
        Assert.Equal((1, 0), (PlayerPrefs.GetInt("goals_3_sequence"), PlayerPrefs.GetInt("goals_7_sequence")));
    }

    [Fact]
    public void ReachedAchievementsReportedAt100AndSynced_OthersNot()
    {
        Game.Start();
        Engine.Do(() => Social.localUser.Authenticate(ok => { }));
        Game.Finish(3);
        // Three goals complete first-goal and hat-trick, while veteran stays at 0, meaning it was
        // never reported.
        Assert.Equal((100.0, 100.0, 0.0), (Social.Progress("ach_first_goal"), Social.Progress("ach_hat_trick"), Social.Progress("ach_veteran")));
        Assert.True(Achievements[0].synced && Achievements[1].synced);
    }

    [Fact]
    public void Achievements_SyncQueuedWhileTheListLoads_UnlockedNeedsEveryThreshold_NeedsUpdateOnlyWhenAhead()
    {
        Game.Start();
        Engine.Do(() => Social.localUser.Authenticate(ok => { }));
        PlayerStat.ScoreTotal = 1;
        var loader = new AchievementLoader();
        // Synchronize is called while the achievement list is still loading, so progress stays 0
        // until Engine.Step runs the queued sync.
        loader.Synchronize(Achievements);
        Assert.Equal(0.0, Social.Progress("ach_first_goal"));
        Engine.Step();
        Assert.Equal(100.0, Social.Progress("ach_first_goal"));

        var achievement = ScriptableObject.CreateInstance<Achievement>();
        // The copy shares Achievements[0]'s ids but needs scoreTotal 2 and gamesPlayed 1; with 1
        // game and 1 goal Unlocked is false, and it turns true only once both thresholds are met.
        Example.Scenes.Set(achievement, "ids", Game.Get<object>(Achievements[0], "ids"), "scoreTotal", 2, "gamesPlayed", 1);
        PlayerStat.GamesPlayed = 1;
        Assert.False(achievement.Unlocked);
        PlayerStat.ScoreTotal = 2;
        Assert.True(achievement.Unlocked);
        double progress;
        // True only when local progress is ahead of the remote: 100 against 0 reports 100. 100
        // against 100 gives false, and so does an id outside the achievement's ids.
        Assert.True(achievement.NeedsUpdate(new Remote { id = "ach_first_goal", percentCompleted = 0 }, out progress));
        Assert.Equal(100.0, progress);
        Assert.False(achievement.NeedsUpdate(new Remote { id = "ach_first_goal", percentCompleted = 100 }, out progress));
        Assert.False(achievement.NeedsUpdate(new Remote { id = "ach_veteran", percentCompleted = 0 }, out progress));
    }

    [Fact]
    public void ButtonSignsInThenShowsTheBoard_NewBestReachesItOnlyWhenSignedIn()
    {
        Game.Start();
        Game.Finish(2);
        // The first click signs in and shows the board, but the best of 2 was set while signed
        // out, so no local user entry appears.
        var screen = Game.Do("click Leaderboard");
        Assert.Contains("Leaderboard:", screen);
        Assert.DoesNotContain("local user", screen);
        Assert.True(Social.localUser.authenticated);
        Game.Reload();
        // After the reload the player is still signed in, so the new best of 4 is posted and
        // listed.
        Game.Finish(4);
        Assert.Contains("LEADERBOARD_ID_PLACEHOLDER local user 4", Game.Do("click Leaderboard"));
    }

    [Fact]
    public void ShopPreviewsAnUnlockedSkin_SelectingItDressesTheNextGame()
    {
        Game.Start();
        // A prior three-goal run makes the Star page show as unlocked; the next test shows its
        // locked description without it.
        PlayerStat.Goals3Row = 1;
        Game.Finish(1);
        Game.Do("click Shop");
        Assert.Contains("Title Classic", Game.Do("wait 0.1"));
        var screen = Game.Do("click Next");
        Assert.Contains("Title Star | Description Unlocked | ButtonText Select", screen);
        Assert.Contains("New New!", screen);
        // Browsing alone previews the skin: the player's animator already runs a Star controller
        // instance before Select.
        Assert.Equal("Star(Clone)", Game.Player.Mesh.GetComponent<Animator>().runtimeAnimatorController.name);
        Game.Do("click Select");
        Assert.Contains("view: HoldToPlay", Game.Do("wait 0.1"));
        Assert.Equal("Star(Clone)", Game.Player.Mesh.GetComponent<Animator>().runtimeAnimatorController.name);
        // After selecting, the skin survives into the next game, and pressing at 240,300 shows its
        // label.
        Assert.Contains("SkinLabel Star", Game.Do("down 240 300"));
    }

    [Fact]
    public void Shop_LockedUntilAchievementOrPack_NewMarkOnce_PackUnbought_LikePageUnlocksAfterItsPage()
    {
        Game.Start();
        Game.Finish(1);
        Game.Do("click Shop");
        Game.Do("wait 0.1");
        var screen = Game.Do("click Next");
        Assert.Contains("Description Score 3 goals in one game", screen);
        Assert.Contains("buttons: Previous, Next, Close", screen);

        screen = Game.Do("click Next");
        Assert.Contains("Title Legends pack | Description $1.99 | ButtonText Unlock | Premium Premium", screen);
        // Without a purchase Select reports "not paid" and keeps the price, and the player object
        // stays inactive.
        screen = Game.Do("click Select");
        Assert.Contains("not paid", screen);
        Assert.Contains("Description $1.99", screen);
        Assert.False(Game.Player.gameObject.activeSelf);

        screen = Game.Do("click Next");
        Assert.Contains("Title Fan", screen);
        Assert.Contains("ButtonText Like us", screen);
        // Select on the like page opens the link; the page shows Unlocked only after leaving it
        // and coming back.
        Assert.Contains("OpenURL: https://www.facebook.com/like-page.example", Game.Do("click Select"));
        Game.Do("click Next");
        Assert.Contains("Description Unlocked | ButtonText Select", Game.Do("click Previous"));

        // Once the pack product is bought, Star shows Unlocked with the New mark, and the mark is
        // shown only once.
        IAP.Instance.MarkBought(Example.Scenes.PackProduct);
        Game.Do("click Next");
        screen = Game.Do("click Next");
        Assert.Contains("Title Star | Description Unlocked", screen);
        Assert.Contains("New New!", screen);
        Assert.DoesNotContain("New!", Game.Do("click Next"));
        Assert.Contains("Title Star", Game.Do("click Previous"));
        Assert.DoesNotContain("New!", Game.Do("click Previous") + Game.Do("click Next"));
    }
}
