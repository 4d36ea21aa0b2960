/*
 * Rating prompt pushed onto the parent ViewStack. Rate, Skip or the Escape key pop it and report
 * to the callback given to Show, passing true only after Rate.
 */
using UnityEngine;

public class RateUsScreenController : MonoBehaviour
{
    public delegate void onCompleteCallback(bool success);
    private onCompleteCallback callback;

    public static bool DoShowRate(GameSession session)
    {
        bool hadRateKey = PlayerPrefs.GetInt("rated", 0) == 1;
        if(hadRateKey) return false;
        // E.g. best 7 and score 8 show it, best 7 and score 6 do not, and best 3 and score 5 do.
        if (session.score >= 5 && (session.bestScore < 5 || session.score > session.bestScore))
            return true;

        return false;
    }

    public void Show(onCompleteCallback cb)
    {
        this.callback = cb;
        GetComponentInParent<ViewStack>().Push(this.gameObject);
    }

    public void Rate()
    {
        AnalyticsController.LogEvent("gameEvents", "app_rated", 0f);
        // Setting "rated" makes DoShowRate return false from now on.
        PlayerPrefs.SetInt("rated", 1);
        Application.OpenURL(@"market://details?id=com.quadano.goalhero");
        Close(true);
    }

    public void Skip()
    {
        Close(false);
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Close(false);
        }
    }

    void Close(bool result)
    {
        // The callback is cleared before popping, so a later Close cannot call it again.
        var cb = this.callback;
        this.callback = null;
        GetComponentInParent<ViewStack>().Pop();

        if(cb != null) cb(result);
    }

}
