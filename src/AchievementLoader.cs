using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FootballHero;

using IAchievement = UnityEngine.SocialPlatforms.IAchievement;

public class AchievementLoader
{
    [DllImport("__Internal")]
    private static extern void GCAchievementReport(string identifier, double progress);

    private Dictionary<string, IAchievement> map;
    private FootballHero.Achievement[] pending;
    private int syncLock = 0;

    public AchievementLoader()
    {
        LoadRemoteAchievements();
    }
    private bool SyncInProgress
    {
        get
        {
            return syncLock > 0;
        }
    }

    private void LoadRemoteAchievements()
    {
        try
        {
            syncLock++;
            Social.LoadAchievements(
                delegate(IAchievement[] achivements)
                {
                    syncLock--;
                    CreateAchievementsMap(achivements);
                    if(pending != null)
                    {
                        ProcessSync(pending);
                        pending = null;
                    }
                }
            );
        }
        catch(Exception e)
        {
            syncLock--;
            Debug.Log("error " + e);
        }
    }

    private void CreateAchievementsMap(IAchievement[] achievements)
    {
        map = new Dictionary<string, IAchievement>(achievements.Length);
        for(int i = 0; i < achievements.Length; i++)
        {
            var achievement = achievements[i];
            if(!map.ContainsKey(achievement.id))
            {
                map.Add(achievement.id, achievement);
            }
            else
            {
                Debug.LogWarning("achievement with id " + achievement.id + " already added.");
            }
        }
    }

    private void ProcessSync(Achievement[] localAchievements)
    {
        for(int i = 0; i < localAchievements.Length; i++)
        {
            var achievement = localAchievements[i];
            var id = achievement.Id;

            IAchievement remote;
            if(false == map.TryGetValue(id, out remote))
            {
                continue;
            }

            if(remote.completed && true == achievement.synced)
            {
                continue;
            }

            if(!remote.completed)
            {   
                if(achievement.GetProgress() >= 100)
                {
                    remote.percentCompleted = 100;
                    Social.ReportProgress(achievement.Id, 100,
                        delegate(bool success)
                        {
                            if(success)
                            {
                                achievement.synced = true;
                                remote.ReportProgress(
                                    delegate(bool success2)
                                    {
                                        Debug.Log("remote achivement updated to 100%");
                                    }
                                );
                            }
                            else
                            {
                                achievement.synced = false;
                                Debug.Log("Social.ReportProgress failed");
                            }
                        }
                    );
                }   
            }
            else
            {
                achievement.synced = true;
            }

            #if UNITY_IPHONE && !UNITY_EDITOR
            Social.ReportProgress(achievement.Id, achievement.Progress, achievement.totalSteps, delegate(bool success, string error)
            {
                Dispatcher.invoke.Add(() =>
                {
                    Debug.Log("GCAchievementReport " + achievement.Id + " " + achievement.Progress  + " " + success);
                    GCAchievementReport(GCHelper.UnityID2GC(achievement.Id), achievement.Progress);
                });
            });
            #else
            Social.ReportProgress(achievement.Id, achievement.GetProgress(), 
                delegate(bool success)
                {
                    if(success)
                    {
                        achievement.synced = true;
                        Debug.Log("Social.ReportProgress succeed");
                    }
                    else
                    {
                        achievement.synced = false;
                        Debug.Log("Social.ReportProgress failed");
                    }
                });
            #endif
        }
    }

    public void Synchronize(Achievement[] localAchievements)
    {
        if(null == localAchievements)
            return;

        if(SyncInProgress || !Social.localUser.authenticated)
        {
            if(!SyncInProgress && null == map)
            {
                // possibly game was closed before remote list is loaded. Then gamesession is recreated.
                LoadRemoteAchievements(); // the following code will be executed in callback after list is loaded
            }
            
            // enqueue
            pending = localAchievements;
        }
        else
        {
            ProcessSync(localAchievements);
        }
    }

}
