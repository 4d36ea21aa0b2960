/*
 * Holds scene-wide slow-motion state. Activate sets a target time modifier until an end time, and
 * Update eases the public TimeModifier toward it, then back to 1 once that time passes. The same
 * progress drives two mixer volumes and a dark screen fade.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class SlomoController : MonoBehaviour
{
    private static SlomoController instance;

    public static SlomoController Instance
    {
        get
        {
            return instance;
        }
    }

    private bool affectsPlayer = false;
    private float endTime = 0.0f;
    private float targetTimeModifier;
    private float activeTimeModifier;

    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float fadeSmoothness = 0.3f;

    [SerializeField]
    private SpriteRenderer fade;

    [SerializeField]
    private AudioMixer audioMixer;

    private float timeModifier = 1.0f;

    public float TimeModifier
    {
        get
        {
            return timeModifier;
        }
    }

    public bool AffectsPlayer
    {
        get
        {
            return affectsPlayer;
        }
    }

    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        else
        {
            Debug.LogError("Attempt to create second scene singleton instance.");
            Destroy(this);
        }
    }

    public void Activate(float targetTimeModifier, float duration, bool affectsPlayer)
    {
        this.endTime = GameController.CurrentTime + duration;
        this.targetTimeModifier = targetTimeModifier;
        // Remembers the slowest value so Update can measure how far the return to normal has got.
        this.activeTimeModifier = targetTimeModifier;
        this.affectsPlayer = affectsPlayer;
    }

    void Update()
    {
        if(GameController.CurrentTime >= endTime)
        {
            targetTimeModifier = 1.0f;
        }

        if(Mathf.Abs(targetTimeModifier - timeModifier) > 0.0005f)
        {
            float fancySmoothness = 1 - fadeSmoothness;
            // Each frame closes 1 - fadeSmoothness of the remaining gap, 70% at the default 0.3,
            // and the value snaps to the target once within 0.0005.
            timeModifier = Mathf.Lerp(timeModifier, targetTimeModifier, fancySmoothness);
        }
        else
        {
            timeModifier = targetTimeModifier;
        }

        // 0 at full slow motion and 1 at normal speed; e.g. with 0.5 active, ambient is -16 and
        // concentration 0 at 0.5, then ambient 0 and concentration -80 at 1, while fade alpha goes
        // from 0.5 to 0.
        float audioLerp = (timeModifier - activeTimeModifier) / (1.0f - activeTimeModifier);
        audioLerp = Mathf.Clamp(audioLerp, 0.0f, 1.0f);
        float ambientValue = 80 * (audioLerp * 0.2f + 0.8f) - 80;
        audioMixer.SetFloat("AmbientVolume", ambientValue);
        float concentrationValue = 80 * (1.0f - audioLerp) - 80;
        audioMixer.SetFloat("ConcentrationVolume", concentrationValue);

        fade.color = new Color(0,0,0, (1-audioLerp) * 0.5f);
    }
}
