/*
 * Turns touch events from a GameFieldTouchArea into outputs the movement code polls: a
 * screen-space target, a flag saying whether to move toward it, and a kickBallAction callback for
 * kicks. The base class subscribes its virtual handlers to the touch area in its constructor. Each
 * sealed subclass overrides them for one kick gesture: release, double tap or upward swipe. Update
 * is meant to be called by the owner each step, and only the double-tap variant uses it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class PlayerControllsBehaviour
{
    public delegate void KickBallAction();
    public KickBallAction kickBallAction;

    private GameFieldTouchArea touchArea;

    private bool doMoveToTarget;
    /// <summary>
    /// Screen position in pixels from the last relevant pointer event.
    /// </summary>
    public Vector2 targetPosition;

    public PlayerControllsBehaviour(GameFieldTouchArea touchArea)
    {
        this.touchArea = touchArea;

        // The events call the virtual methods, so subclass overrides receive them without
        // subscribing again.
        touchArea.onTouchStarted += OnTouchStarted;
        touchArea.onTouchFinished += OnTouchFinished;
        touchArea.onTouchMove += OnTouchMove;
    }

    protected GameFieldTouchArea TouchArea
    {
        get
        {
            return touchArea;
        }
    }

    public bool DoMoveToTarget
    {
        get
        {
            return doMoveToTarget;
        }
        protected set
        {
            doMoveToTarget = value;
        }
    }

    public Vector2 TargetPosition
    {
        get
        {
            return targetPosition;
        }
        protected set
        {
            targetPosition = value;
        }
    }

    protected void NotifyKickBall()
    {
        if(kickBallAction != null)
            kickBallAction();
    }

    protected virtual void OnTouchStarted(PointerEventData eventData)
    {
    }

    protected virtual void OnTouchFinished(PointerEventData eventData)
    {

    }

    protected virtual void OnTouchMove(PointerEventData eventData)
    {
    }

    public virtual void Update()
    {
    }
}

internal sealed class KickOnReleaseBehaviour : PlayerControllsBehaviour
{
    public KickOnReleaseBehaviour(GameFieldTouchArea touchArea) : base(touchArea)
    {
    }

    protected override void OnTouchStarted(PointerEventData eventData)
    {
        // Pressing starts moving toward the finger; lifting stops and kicks, so every release
        // kicks.
        TargetPosition = eventData.position;
        DoMoveToTarget = true;
    }

    protected override void OnTouchFinished(PointerEventData eventData)
    {
        DoMoveToTarget = false;
        NotifyKickBall();
    }

    protected override void OnTouchMove(PointerEventData eventData)
    {
        TargetPosition = eventData.position;
    }
}

internal sealed class KickOnDoubleTapBehaviour : PlayerControllsBehaviour
{
    private float lastTouchTime = 0;
    private bool interacting = false;

    public KickOnDoubleTapBehaviour(GameFieldTouchArea touchArea) : base(touchArea)
    {
    }

    protected override void OnTouchStarted(PointerEventData eventData)
    {
        interacting = true;

        var timeNow = GameController.CurrentTime;
        // A press within DoubleTapGestureSensitivity seconds of the previous press counts as a
        // double tap; e.g. with 0.3, presses at 1.0 and 1.2 kick. Clearing interacting keeps
        // Update from starting a move for this press.
        if(timeNow - lastTouchTime <= TouchArea.DoubleTapGestureSensitivity)
        {
            interacting = false;
            NotifyKickBall();
        }
        TargetPosition = eventData.position;
        // This is stored even after a kick, so a third quick press kicks again.
        lastTouchTime = GameController.CurrentTime;
    }

    protected override void OnTouchFinished(PointerEventData eventData)
    {
        interacting = false;
        DoMoveToTarget = false;
    }

    protected override void OnTouchMove(PointerEventData eventData)
    {
        interacting = true;
        DoMoveToTarget = true;
        TargetPosition = eventData.position;
    }

    public override void Update()
    {
        // A press held still starts moving only once MoveToTargetGap seconds have passed since the
        // press, so the first tap of a double tap does not drag the player.
        if(interacting && !DoMoveToTarget && GameController.CurrentTime - lastTouchTime > TouchArea.MoveToTargetGap)
        {
            DoMoveToTarget = true;
        }
    }
}

internal sealed class KickOnSwipeBehaviour : PlayerControllsBehaviour
{
    private Vector2 lastTouchPosition;
    private float lastTouchTime = 0;
    private float dpi = 96;

    public KickOnSwipeBehaviour(GameFieldTouchArea touchArea) : base(touchArea)
    {
        // Falls back to 96 when the platform reports no DPI.
        var screenDpi = Screen.dpi;
        if(screenDpi > 0)
            dpi = screenDpi;
    }

    protected override void OnTouchStarted(PointerEventData eventData)
    {
        lastTouchPosition = eventData.position;
        lastTouchTime = GameController.CurrentTime;
        TargetPosition = eventData.position;
        DoMoveToTarget = true;
    }

    protected override void OnTouchFinished(PointerEventData eventData)
    {
        DoMoveToTarget = false;
    }

    protected override void OnTouchMove(PointerEventData eventData)
    {
        float timeDiff = GameController.CurrentTime - lastTouchTime;
        // Upward finger travel in inches since the previous move event; downward travel is
        // negative.
        float speed = (eventData.position.y - lastTouchPosition.y) / dpi;
        // Compares inches per second with SwipeGestureSensitivity without dividing by time; e.g.
        // at 160 dpi, 80 px up in 0.1 s is 0.5 inches against 0.4 for a sensitivity of 4, so it
        // kicks and stops moving.
        if(speed >= TouchArea.SwipeGestureSensitivity * timeDiff)
        {
            this.NotifyKickBall();
            DoMoveToTarget = false;
        }

        lastTouchTime = GameController.CurrentTime;
        lastTouchPosition = eventData.position;
        TargetPosition = eventData.position;
    }
}
