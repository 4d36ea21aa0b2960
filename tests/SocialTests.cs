/*
 * Exercises the Parse- and Facebook-backed social layer: login loading the user, friends and
 * avatars, best-score sync between PlayerPrefs "best_score" and the cloud user, Game Center
 * pushes, installation removal and logout. Users are created through Connect and read back through
 * Cloud. A login is simulated by setting a Facebook login and the stored parseUserID, then
 * resuming the app and waiting. Engine.Do is used wherever a callback's result must exist before
 * the next line.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Parse;
using UnityEngine;
using Xunit;

public class SocialTests
{
    static SocialDatabase Db { get { return ParseController.Instance.socialDatabase; } }

    /// <summary>
    /// Engine.Do makes the connect callback assign user before it is dereferenced; the score is
    /// then set and saved on that user.
    /// </summary>
    static GoalHeroUserObject Connect(string facebookID, int score = 0)
    {
        GoalHeroUserObject user = null;
        Engine.Do(() => ParseController.Instance.ConnectWithFacebook(new Dictionary<string, object> { { "facebookID", facebookID } }, t => user = t.Result));
        user.score = score;
        user.SaveAsync();
        return user;
    }

    /// <summary>
    /// Queries by ObjectId for a fresh copy, so assertions see the stored score rather than the
    /// in-memory object.
    /// </summary>
    static GoalHeroUserObject Cloud(GoalHeroUserObject user) { return new ParseQuery<GoalHeroUserObject>().GetAsync(user.ObjectId).Result; }

    /// <summary>A stored user, signed in to Facebook, logs in when the app comes back.</summary>
    static void Login(GoalHeroUserObject user)
    {
        FB.LogIn(user.facebookID);
        Db.parseUserID = user.ObjectId;
        Game.Do("resume");
        // The wait lets the asynchronous login and friend loading finish before the caller
        // asserts.
        Game.Do("wait 0.5");
    }

    [Fact]
    public void LoginLoadsUserAvatarAndFriendsByScore_SyncsBest_NewBestFromPlayReachesTheCloud()
    {
        Game.Start();
        Assert.Contains("log: YES", Game.Do("wait 0"));
        var me = Connect("fb_me");
        foreach (var friend in new[] { Connect("fb_a", 30), Connect("fb_b", 10), Connect("fb_c", 20) }) me.friends.Add(friend);
        me.SaveAsync();
        // With a limit of 2 and friends scoring 30, 10 and 20, the list keeps 10 and 20 in
        // ascending order, and avatar links follow the same order.
        Db.friendLimit = 2;
        // The local best of 5 beats the cloud's 0, so login raises the cloud score to 5.
        PlayerPrefs.SetInt("best_score", 5);
        bool loggedIn = false;
        ParseController.OnLogin = () => loggedIn = true;
        Login(me);
        Assert.Equal(me.ObjectId, Db.parseUser.ObjectId);
        Assert.Equal(new[] { 10, 20 }, Db.friendArray.Select(f => f.score));
        Assert.Equal(new[] { "fb_b", "fb_c" }, Avatars.Instance.links);
        Assert.True(loggedIn);
        Assert.Equal(5, Cloud(me).score);

        Game.Finish(9);
        Assert.Equal(9, Cloud(me).score);
    }

    [Fact]
    public void LoginKeepsAHigherCloudScore_SaveScoreAndSyncOnlyRaise_LogOutClears()
    {
        Game.Start();
        // The cloud holds 6 and no local best is stored, so login keeps 6.
        var me = Connect("fb_me", 6);
        Login(me);
        Assert.Equal(6, Cloud(me).score);
        // SaveScore only raises the stored score: 8 replaces 6, then 3 is ignored.
        ParseController.Instance.SaveScore(8);
        Assert.Equal(8, Cloud(me).score);
        ParseController.Instance.SaveScore(3);
        Assert.Equal(8, Cloud(me).score);
        PlayerPrefs.SetInt("best_score", 2);
        // Syncing only raises the lower side: local 2 becomes 8, pushing 4 leaves 8, and a local 9
        // ends with both at 9.
        ParseController.Instance.SyncFromCloud();
        Assert.Equal(8, PlayerPrefs.GetInt("best_score"));
        PlayerPrefs.SetInt("best_score", 4);
        ParseController.Instance.SyncToCloud();
        Assert.Equal(8, Cloud(me).score);
        PlayerPrefs.SetInt("best_score", 9);
        ParseController.Instance.SyncFromCloud();
        ParseController.Instance.SyncToCloud();
        Assert.Equal((9, 9), (PlayerPrefs.GetInt("best_score"), Cloud(me).score));

        // Logout followed by resume clears the stored id, the loaded user and the installation's
        // userID.
        FB.LogOut();
        Game.Do("resume");
        Assert.Equal("", Db.parseUserID);
        Assert.Null(Db.parseUser);
        Assert.Null(ParseInstallation.CurrentInstallation["userID"]);
    }

    [Fact]
    public void GameCenterIdsGetPushes_APushReloadsFriends_InstallationsRemovedThroughTheCloud()
    {
        Game.Start();
        var me = Connect("fb_me");
        Login(me);
        Assert.Empty(Db.friendArray);
        ParseController.Instance.SaveGameCenterID("gc_me");
        var other = new ParseInstallation { DeviceToken = "token_other" };
        other["gameCenterID"] = "gc_other";
        other.SaveAsync();
        me.friends.Add(Connect("fb_a", 3));
        me.SaveAsync();

        // Targeted at gc_me, the push is delivered only to this installation, and receiving it
        // reloads friends, so the friend added after login appears.
        Engine.Do(() => ParseController.Instance.PushMessageToGameCenter("Beat you!", new List<string> { "gc_me" }));
        Game.Do("wait 0.5");
        Assert.Equal(new[] { ParseInstallation.CurrentInstallation.ObjectId }, ParseServer.Deliveries.Select(d => d.InstallationId));
        Assert.Single(Db.friendArray);

        string removed = null;
        // Removal by device token returns the removed installation's id, and no installation with
        // gc_other remains.
        Engine.Do(() => ParseController.Instance.RemoveInstallation("token_other", t => removed = t.Result));
        Assert.Equal(other.ObjectId, removed);
        Assert.Empty(new ParseQuery<ParseInstallation>().WhereContainedIn("gameCenterID", new[] { "gc_other" }).FindAsync().Result);
    }

    [Fact]
    public void Login_UnknownStoredUserLogsOut_NoUserLoadsNothing_ASecondLoginGetsItsOwnUser()
    {
        Game.Start();
        FB.LogIn("fb_x");
        // A stored id with no matching user makes login log Facebook out and clear the id.
        Db.parseUserID = "missing";
        Game.Do("resume");
        Game.Do("wait 0.5");
        Assert.False(FB.IsLoggedIn);
        Assert.Equal("", Db.parseUserID);

        ParseController.Instance.SaveScore(7);
        Game.Do("resume");
        Game.Do("wait 0.5");
        Assert.Null(Db.parseUser);

        var first = Connect("fb_first");
        var second = Connect("fb_second");
        Login(first);
        // Logging out between logins makes the second login load its own user rather than keep the
        // first.
        FB.LogOut();
        Game.Do("resume");
        Login(second);
        Assert.Equal(second.ObjectId, Db.parseUser.ObjectId);
    }
}
