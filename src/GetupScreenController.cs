/*
 * Results screen shown after a run. ShowResults fills in the score and record labels and stops the
 * recording three seconds later. The share path saves a screenshot and hands it to an Android
 * share chooser. Continue can go through a rate prompt and an interstitial ad before the Game
 * scene is loaded again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Runtime.InteropServices;
using System;
using Newtonsoft.Json;
using System.IO;
using System.Collections.Generic;
       

public class GetupScreenController : MonoBehaviour 
{
    [SerializeField] Text scoreLabel;
	[SerializeField] Text recordLabel;
    [SerializeField] Button shareButton;
    [SerializeField] Button shareVideoButton;
    [SerializeField] Button continueButton;
	[SerializeField] GameObject newBestScore;
    [SerializeField] RateUsScreenController rateScreen;
    
    int score;
    GameSession session;
        
    [DllImport("__Internal")]
    private static extern void ShareImage(string path, string message);
    
    /// <summary>
    /// Game time at which recording stops; -1 means no stop is scheduled.
    /// </summary>
    private float stopRecordingAt = -1;
    
    public void Start()
    {
    }
	
	private void Update()
	{
        // Escape acts like Continue only while the button is enabled; Continue disables it, so
        // further presses are ignored.
        if (Input.GetKeyDown(KeyCode.Escape) && continueButton.interactable)
        {
            Continue();
        }
        
		if(stopRecordingAt > 0 && GameController.CurrentTime >= stopRecordingAt)
		{
		    Everyplay.StopRecording();
			stopRecordingAt = -1;
		}
	}
	
	public void OnDestroy()
	{
		Everyplay.StopRecording();
	}
	
	public void ShowResults(GameSession session)
	{
		this.session = session;

       
        if(session.recorded) Everyplay.SetMetadata("score", session.score);
        shareVideoButton.interactable = session.recorded;
		this.score = session.score;
        int bestScore = session.bestScore;
        
        // session.bestScore was copied when the session started, so a higher score here means a
        // new record; the record label shows the larger of the two.
        newBestScore.SetActive(score > bestScore);
        
        scoreLabel.text = this.score.ToString();
        recordLabel.text = Mathf.Max(bestScore, score).ToString();
		
		// Recording keeps running for three seconds of game time after the results appear.
		stopRecordingAt = GameController.CurrentTime + 3f;
		
		GetComponentInParent<ViewStack>().Push(gameObject);
    }
	
	public void ShowLeaderboard()
	{
        GameSessionController.Instance.ShowLeaderboard();
    }
	
	public void ShowShop()
	{
        GameController.Instance.ReplaceTopScene("Shop");
    }

	public void ShareVideo()
	{
		AnalyticsController.LogEvent("gameEvents", "share_replay", 0);
		Everyplay.StopRecording();
        Everyplay.ShowSharingModal();
    }
    
    public void ShareResults()
    {
		AnalyticsController.LogEvent("gameEvents", "share_score", 0);
        shareButton.interactable = false;
        StartCoroutine(Share());
    }
    /// <summary>
    /// Waits for the end of the frame so the capture holds a fully rendered frame. It deletes the
    /// old file first, because the polling loop treats the file's existence as the sign that the
    /// new capture is ready.
    /// </summary>
    System.Collections.IEnumerator Share()
    {
        string name = "screenshot.png";
        string path = Path.Combine(Application.persistentDataPath, name);
        
        yield return new WaitForEndOfFrame();
                
        if(File.Exists(path))
        {
		    File.Delete(path);
        }
		
        Application.CaptureScreenshot(name);
        
        while(!File.Exists(path))
        {
            yield return new WaitForSeconds(0.2f);
        }
		
			shareButton.interactable = true;
			
        string message = "I just scored {0} in Goal Hero! You'll NEVER beat my score but you can try. The game is FREE at http://download.example/game #GoalHero";
            
        // The score comes from the value UpdateScore stored in PlayerPrefs, not from this screen's
        // field.
        string text = string.Format(message, PlayerPrefs.GetInt("score"));



		// Builds an Android send intent with the message and the image file, then starts a chooser
		// from the current Unity activity.
		var intentClass = new AndroidJavaClass("android.content.Intent");
		var intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("setType", "image/*");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), string.Format(text, score.ToString()));
		var uriClass = new AndroidJavaClass("android.net.Uri");
		var fileObject = new AndroidJavaObject("java.io.File", path);
		var uriObject = uriClass.CallStatic<AndroidJavaObject>("fromFile", fileObject);
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		AndroidJavaObject chooserObject = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share with...");
		AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		var activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call("startActivity", chooserObject);
        

    }
    /// <summary>
    /// adsCounter starts at 3 and needs to reach 5, so an ad is first possible on the third
    /// continue: 3 becomes 4, then 5, then an ad can show.
    /// </summary>
    private static int adsFreq = 5;
    private static int adsCounter = adsFreq - 2;
    private bool WillShowAds()
    {
        // Owning the remove-ads product turns off interstitials completely.
        if(IAP.Instance.productStatusByID("gh.removeads"))
        {
            return false;
        }
            
        
        if(adsCounter < adsFreq)
            return false;
        
        if(HayZapObject.InterstitialIsAviailable())
            return true;

        // When an ad is due but none is ready, a fetch is requested and this continue goes on
        // without an ad; the counter keeps growing, so the next continue tries again.
        HayZapObject.FectchAds();
        
        return false;
        
    }
	public void Continue()
	{
		Everyplay.StopRecording();
        
        continueButton.interactable = false;
        
        // Accepting the rate prompt goes straight back to the game without an ad; declining goes
        // through the ad path.
        if(RateUsScreenController.DoShowRate(session))
        {
            rateScreen.Show(
                delegate(bool result)
                {
                    if(result)
                    {
                        GameController.Instance.ReplaceTopScene("Game");
                    }
                    else
                    {
                        ContinueWithAds();
                    }
                });
        }
        else
        {
            ContinueWithAds();
        }
        
    }
    
    private void ContinueWithAds()
    {
        if(WillShowAds())
        {
            HayZapObject.ShowInterstitialAd(
                delegate(bool result)
                    {
                        // Only an ad that was shown resets the counter; the Game scene loads in
                        // both cases.
                        if(result)
                        {
                            adsCounter = 0;
                        }
                        else
                        {
                            Debug.LogWarning("Fyber: no interstitials available");
                        }

                        GameController.Instance.ReplaceTopScene("Game");
                    }
                );
        }
        else
        {
            adsCounter++;
            GameController.Instance.ReplaceTopScene("Game");
        }
    }
}
