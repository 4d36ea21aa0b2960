/*
 * Singleton that links Facebook login to a Parse user kept in socialDatabase. LoginUser is the
 * entry point and runs again whenever the app resumes. It loads the user by cached id, then loads
 * the avatar and friends, uploads the local best score and registers this device's installation.
 * Parse task continuations only set fields, and a coroutine or an InvokeRepeating poll acts on
 * those fields from Unity. Static delegates announce login start, login, logout and friend
 * updates.
 */
using UnityEngine;
using System.Collections;
using System;
using Parse;
using Facebook;
using Facebook.Unity;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using l10n;

public class ParseController : MonoBehaviour
{

    public delegate void ParseControllerDelegate();
    public static ParseControllerDelegate OnStartLogin;
    public static ParseControllerDelegate OnLogin;
    public static ParseControllerDelegate OnLogOut;
    public static ParseControllerDelegate OnFriendUpdate;
    public SocialDatabase socialDatabase;
    public static ParseController Instance;
    

	/// <summary>
	/// The first instance becomes Instance, registers the user subclass and survives scene loads.
	/// Any later copy destroys itself.
	/// </summary>
	void Awake () {
		if (Instance == null) {
			Instance = this;
			Init();
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

    public void SaveGameCenterID(string id)
    {
        ParseInstallation currInstall = ParseInstallation.CurrentInstallation;
        // Tags this installation so PushMessageToGameCenter can target it by that id.
        currInstall["gameCenterID"] = id;
        currInstall.SaveAsync();
    }

    public void PushMessageToGameCenter(string message, List<string> ids)
    {
        ParsePush par = new ParsePush();
        // Targets every installation whose gameCenterID is in ids; the title and the alert both
        // carry the message.
        par.Query = ParseInstallation.Query.WhereContainedIn("gameCenterID", ids);
        par.Data = new Dictionary<string, object>();
        par.Data.Add("aps", new Dictionary<string, object>{
            {"title", message},
            {"alert",  message},
            {"sound", ""}
        });

        par.SendAsync();
        par = null;
    }


    public void ConnectWithFacebook(IDictionary<string, object> userDictionary, Action<Task<GoalHeroUserObject>> callback = null)
    {
        // The callback, if given, receives the finished task, whether it faulted or not.
        ParseCloud.CallFunctionAsync<GoalHeroUserObject>("logInWithFacebook", userDictionary).ContinueWith((t) => { if (callback != null) callback(t); });
        userDictionary.Clear();
        userDictionary = null;
    }


    public void RemoveInstallation(string installID, Action<Task<string>> callback = null)
    {
        System.Collections.Generic.IDictionary<string, object> userDictionary = new Dictionary<string, object>();
        userDictionary["installID"] = installID;
        // UpdateUser calls this to drop the previously cached installation.
        ParseCloud.CallFunctionAsync<string>("removeInstallation", userDictionary).ContinueWith((t) => { if (callback != null) callback(t); });
        userDictionary.Clear();
        userDictionary = null;
    }


    /// <summary>
    /// These fields are shared with the chackForUser coroutine. The query continuation fills
    /// _tmpUser and error, then sets loadParseUserProssesing, which the coroutine polls.
    /// </summary>
    private Action<GoalHeroUserObject> userAction;
    private bool loadParseUserProssesing;

    private void LoadParseUser(Action<GoalHeroUserObject> result = null)
    {
        // With no cached id, nothing runs and the callback is never invoked.
        if (string.IsNullOrEmpty(socialDatabase.parseUserID))
        {
            return;
        }
        userAction = result;
        // The flags are reset before the coroutine starts, so an earlier load's completion is not
        // taken for this one.
        loadParseUserProssesing = false;
        error = false;
        StartCoroutine(chackForUser());

        var query = new ParseQuery<GoalHeroUserObject>();
        query.GetAsync(socialDatabase.parseUserID).ContinueWith(t =>
         {
             Debug.Log("search for object");
             if (t.Exception == null)
             {
                 _tmpUser = t.Result;
             }
             else
             {
                 foreach (var e in t.Exception.InnerExceptions)
                 {
                     ParseException parseException = (ParseException)e;
                     // Only a not-found error marks the id as stale; other failures just give a
                     // null user.
                     if (parseException.Code == ParseException.ErrorCode.ObjectNotFound)
                     {
                         error = true;
                     }
                 }
                 _tmpUser = null;
             }
             loadParseUserProssesing = true;
         });
    }

    private GoalHeroUserObject _tmpUser;
    private bool error;

    private IEnumerator chackForUser()
    {
        // Checks every 0.2 s until the continuation sets the flag.
        while(!loadParseUserProssesing)
            yield return new WaitForSeconds(0.2f);

        // A user id unknown to the server logs out of Facebook and raises OnLogOut before the
        // callback receives null.
        if (error)
        {
            FB.LogOut();
            LogOut();
        }

        Debug.Log("Fetch Complited");
        userAction(_tmpUser);
    }



    public void LoadFriends()
    {
        if (socialDatabase.parseUser == null)
        {
            socialDatabase.ResetDatabase();
            return;
        }

        // The poll acts only once the query continuation fills friendArray.
        InvokeRepeating("friendsCallbackFunction", 0.2f, 0.2f);

        socialDatabase.friends = null;
        socialDatabase.friendArray = null;
        // Fetches up to friendLimit friends from the user's friends relation, ordered by ascending
        // score.
        ParseQuery<GoalHeroUserObject> query = socialDatabase.parseUser.friends.Query.OrderBy("score");
        query = query.Limit(socialDatabase.friendLimit);
        query.FindAsync().ContinueWith(t =>
        {
            socialDatabase.friends = t.Result;
            socialDatabase.friendArray = t.Result.ToArray();
        });
    }

    private void friendsCallbackFunction()
    {
        if (socialDatabase.friendArray != null)
        {
            if (OnFriendUpdate != null)
                OnFriendUpdate();

            // When the avatar count already equals the friend count, the avatars are not reloaded;
            // OnFriendUpdate has still fired.
            if (socialDatabase.friendArray.Length == Avatars.Instance.links.Length)
            {
                CancelInvoke("friendsCallbackFunction");
                return;
            }

            var ids = new string[socialDatabase.friendArray.Length];
            for (int i = 0; i < socialDatabase.friendArray.Length; ++i)
            {
                GoalHeroUserObject user = socialDatabase.friendArray[i];
                ids[i] = user.facebookID;
            }

            // Avatars are requested by Facebook id, in friendArray order, and the poll stops after
            // this single pass.
            Avatars.Instance.Load(ids);
            CancelInvoke("friendsCallbackFunction");
            print("Friends Updated");
        }
    }

    /// <summary>
    /// The cloud score raises the local best when it is higher; a lower one leaves it.
    /// </summary>
    public void SyncFromCloud()
    {
        // A signed-out Facebook session resets the database instead of syncing.
        if (!FB.IsLoggedIn)
        {
            socialDatabase.ResetDatabase();
            return;
        }
		if(socialDatabase.parseUser == null)
            return;
        // Example: cloud 120 with local 90 stores 120; cloud 80 leaves 90 in place.
        if (socialDatabase.parseUser.score > PlayerPrefs.GetInt("best_score", 0))
        {
            PlayerPrefs.SetInt("best_score", socialDatabase.parseUser.score);
        }
    }

    /// <summary>
    /// The local best raises the cloud score when it is higher, as SaveScore does; a lower local
    /// best, such as 0 on a new install, leaves it.
    /// </summary>
    public void SyncToCloud()
    {
        if (socialDatabase.parseUser == null)
        {
            socialDatabase.ResetDatabase();
            return;
        }

        bool needToUpdate = false;
        // Example: cloud 50 with local best 70 sets 70 and saves; a cloud score of 70 or more
        // skips the save.
        if (socialDatabase.parseUser.score < PlayerPrefs.GetInt("best_score", 0))
        {
            socialDatabase.parseUser.score = PlayerPrefs.GetInt("best_score", 0);
            needToUpdate = true;
        }

        if (needToUpdate)
        {
            socialDatabase.parseUser.SaveAsync();
        }
    }

    public void SaveScore(int value)
    {
        if (socialDatabase.parseUser == null)
        {
            socialDatabase.ResetDatabase();
            return;
        }
        // Only a strictly higher value is saved, so an equal or lower score sends no request.
        if (socialDatabase.parseUser.score >= value)
            return;
        socialDatabase.parseUser.score = value;
        socialDatabase.parseUser.SaveAsync();
    }

    public void UpdateUser()
    {
        if (socialDatabase.parseUser == null)
        {
            socialDatabase.ResetDatabase();
            return;
        }
        //save install
        ParseInstallation currInstall = ParseInstallation.CurrentInstallation;
        string cachedInstallation = socialDatabase.parseInstallationID;
        // A device token that differs from the cached one means this install is not registered for
        // the user. The old installation is removed and the current one is linked to the user id.
        if (currInstall.DeviceToken != cachedInstallation)
        {
            if (!string.IsNullOrEmpty(cachedInstallation))
            {
                RemoveInstallation(cachedInstallation);
            }
            currInstall["userID"] = socialDatabase.parseUserID;
            currInstall.SaveAsync();
            StartCoroutine(onSaveInstall(currInstall));
        }
    }

    private IEnumerator onSaveInstall(ParseInstallation install)
    {
        // Waits frame by frame until the save has no pending changes, then caches the token so
        // later UpdateUser calls skip registration.
        while(install.IsDirty)
            yield return 0;

        socialDatabase.parseInstallationID = install.DeviceToken;
        install = null;
    }

    
    public void RegisterNotification()
    {
       
    }

    public void ClearData()
    {
        Debug.Log("Parse user id: " + socialDatabase.parseUserID);
        // The cached user is cleared only when Facebook is logged out and a user id is stored;
        // otherwise the method just logs.
        if (!FB.IsLoggedIn && (socialDatabase.parseUserID.Length > 1))
        {
            Debug.Log("FACEBOOK IS LOGD OUT");
            ParseInstallation currInstall = ParseInstallation.CurrentInstallation;
            // Unlinks this installation from the user before the local copies are cleared.
            currInstall["userID"] = null;
            currInstall.SaveAsync();
            currInstall = null;
            socialDatabase.parseInstallationID = string.Empty;
            socialDatabase.parseUserID = string.Empty;
            socialDatabase.parseUser = null;
            socialDatabase.friends = null;
            socialDatabase.friendArray = null;
            socialDatabase.ResetDatabase();
        }
        else
        {
            Debug.Log("Parse IS LOGD IN, facebook not");
            
        }
    }

    public void StartLogin()
    {
        if (OnStartLogin != null)
        {
            OnStartLogin();
        }
    }

    public void LogOut()
    {
        if (OnLogOut != null)
            OnLogOut();
    }


    public void LoadUserAvatar(Action<bool> done = null)
    {
		// A 0.1 s poll raises OnLogin once the avatar callback sets the flag, whether or not an
		// image arrived.
		avatarLoadingFinished = false;
		InvokeRepeating ("LoadUserAvatarFinished", 0.1f, 0.1f);
        Avatars.Instance.LoadUserImage(socialDatabase.parseUser.facebookID, (avatar) =>
        {
            if (done != null)
            {
                done(avatar != null);
            }
			avatarLoadingFinished = true;
        });
	}

	private bool avatarLoadingFinished;

	private void LoadUserAvatarFinished() {
		if (avatarLoadingFinished) {
            if (ParseController.OnLogin != null)
            {
                ParseController.OnLogin();
            }
			CancelInvoke ("LoadUserAvatarFinished");
		}
	}
    
    public void LoginUser(bool value)
    {
        //Sync user from cloud if he is saved in installation and doesn't in memory local
        if (!value)
        {
            // False means Facebook is logged out, so cached data is cleared and OnLogOut is
            // raised.
            ClearData();
            LogOut();
            return;
        }

		// A user that is already loaded is kept, so resume calls do not reload it.
		if (socialDatabase.parseUser != null)
			return;
		LoadParseUser((user) =>
			{
				// After a successful load: the avatar (which raises OnLogin), then friends, the
				// score upload, and device registration.
				if (user != null)
				{
					print("START CORUTINE");
					socialDatabase.parseUser = user;
					LoadUserAvatar();
					LoadFriends ();
					SyncToCloud();
					UpdateUser();
				}
				else
				{
					Debug.Log ("User Not Found");
                    ClearData();
                }
			});
	}

    // Use this for initialization
    void Start()
    {
        // Any push that arrives reloads the friend list.
        ParsePush.ParsePushNotificationReceived += (sender, args) =>
        {
            LoadFriends();
        };

        ParseConfig.GetAsync().ContinueWith(t =>
        {
            ParseConfig config = null;
            if (t.IsFaulted)
            {
                // Could not fetch; use the latest locally cached config
                Console.WriteLine("Failed to fetch. Using Cached Config.");
                config = ParseConfig.CurrentConfig;
            }
            else
            {
                // Fetching was successful; use the new config
                config = t.Result;
                Debug.Log("YES");
            }


			string promo_val;

            bool promo_usable = config.TryGetValue("PromoCharacter", out promo_val);

            if (promo_usable)
            {
            }
        }) ;
    }

    

    void OnApplicationPause(bool pauseStatus)
    {
      // On resume, the login state is checked again and the friends are fetched again.
      if (!pauseStatus)
        {
            LoginUser(FB.IsLoggedIn);
            LoadFriends();

        }

    }

    private void Init()
    {
        // Must run before any query so that results come back as GoalHeroUserObject.
        ParseObject.RegisterSubclass<GoalHeroUserObject>();
    }


}
