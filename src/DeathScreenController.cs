/*
 * Shows a countdown after a death that offers to continue the run, and enables the continue button
 * only while a rewarded ad is available. Update counts down maxAwaitTime seconds of
 * GameController.CurrentTime, and when time runs out or Escape is pressed it sets timeout and
 * fires defaultTimeoutAction. TryAgain plays the ad and passes the ad's result to onFinished, or
 * passes true at once when no ad is ready. Giveup passes false.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathScreenController : MonoBehaviour
{
	public OnFinished onFinished;

	[SerializeField]
	private int maxAwaitTime = 10;

	[SerializeField]
	private GameObject watchAdsNotice;
	
	[SerializeField]
	private GameObject noConntectionNotice;

	[SerializeField]
	private Button.ButtonClickedEvent defaultTimeoutAction;

	[SerializeField]
	private Button continueButton;

	[SerializeField]
	private Text countdownTimer;

	private float startTime;

	/// <summary>
	/// Once this is true, Update stops counting down and refreshing the continue button, so the
	/// countdown branch fires defaultTimeoutAction at most once.
	/// </summary>
	private bool timeout = false;

	private float checkInternetReachabilityAt;

	private void Start()
	{
		startTime = GameController.CurrentTime;

		countdownTimer.text = maxAwaitTime.ToString();
	}

	private void OnEnable()
	{
		checkInternetReachabilityAt = 0;
		UpdateContinueState ();
	}

	private void Update ()
	{
		if( Input.GetKeyDown(KeyCode.Escape) )
		{
			timeout = true;
			defaultTimeoutAction.Invoke();
			return;
		}

		if (timeout) {
			return;
		}

		// The count is clamped to at least 1, so the label never shows 0. For example, with
		// maxAwaitTime 10 and 9.4 s elapsed the label shows 10 - 9 = 1, and at 10 s the timeout
		// branch runs instead.
		int count = Mathf.Max (1, maxAwaitTime - Mathf.FloorToInt (GameController.CurrentTime - startTime));

		countdownTimer.text = count.ToString ();

		if( GameController.CurrentTime >= startTime + maxAwaitTime )
		{
			timeout = true;
			defaultTimeoutAction.Invoke();
		}	

		else
		{
			UpdateContinueState ();
		}
	}

	void UpdateContinueState()
	{
		bool willShowAds = WillShowAds ();

		continueButton.interactable = willShowAds;

		watchAdsNotice.SetActive (willShowAds);
	}

	private bool WillShowAds()
	{
		return HayZapObject.RewardedIsAviailable ();
	}

	public void TryAgain()
	{
		AnalyticsController.LogEvent ("gameEvents", "game_continue");

		if (WillShowAds ()) {
			// Setting timeout before the ad stops the countdown from firing the default action
			// while the ad plays. The buttons stay disabled until FinalizeView enables them again.
			timeout = true;
			SetButtonsEnabled(false);

			HayZapObject.ShowRewardedAd(result => {
				FinalizeView(result);
			});

		} else {
			// With no ad ready, the player continues anyway with true, and a new ad fetch is
			// requested.
			HayZapObject.FectchAds();
			FinalizeView(true);
		}
	}

	void FinalizeView(bool tryAgain)
	{
		SetButtonsEnabled (true);

		if (onFinished != null) {
			onFinished (tryAgain);
		}
	}

	void SetButtonsEnabled(bool enabled)
	{
		Button[] buttons = GetComponentsInChildren<Button> ();

		for (int i = 0; i < buttons.Length; i++) {
			buttons [i].interactable = enabled;
		}
	}

	public void Giveup()
	{
		AnalyticsController.LogEvent ("gameEvents", "giveup");
		FinalizeView (false);
	}

	public delegate void OnFinished(bool tryAgain);
}
