/*
 * Shows a countdown of "3", "2" and then the localized go text, each for a third of the delay.
 * StartCountdown starts it and Update stops it at the end time; Escape quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetReadyScreenController : MonoBehaviour
{
	[SerializeField] Text timer;
	float endTime;
	float delay;
	bool countdown;
	
	string goLabelText;
	
	void Start()
	{
		goLabelText = l10n.LString.Translate("KEY_COUNTDOWN_GO");	
	}
	
	public void StartCountdown(float delay)
	{
		this.delay = delay;
		endTime = GameController.CurrentTime + delay;
		countdown = true;
	}

	public void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
            return;
        }

	    if(countdown)
        {
            float time = GameController.CurrentTime;
            
            if(time > endTime)
            {
                countdown = false;
                return;
            }
            
            // Fraction of the delay still left; with a 3 second delay and 1.5 seconds left it is
            // 0.5, which shows "2".
            float value = (endTime - time) / delay;
            
            if(value > 2 / 3f)
            {
                timer.text = "3";
                return;
            }

            if(value > 1 / 3f)
            {
                timer.text = "2";
                return;
            }

            timer.text = goLabelText;
		}
	}
}
