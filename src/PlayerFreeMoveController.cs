/*
 * Moves the player toward the finger by setting its Rigidbody2D velocity each physics step, on top
 * of the game field's own velocity. It tilts the player toward the side it moves to. The ball is
 * kicked straight up when the touch behaviour reports a kick, and release-to-kick is the only
 * control scheme created here.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(PlayerController))]
public class PlayerFreeMoveController : MonoBehaviour
{
    [SerializeField]
    private GameFieldTouchArea touchArea;

    [SerializeField]
    private GameFieldController gameFieldController;

    [SerializeField]
    private Transform movementOffset;

    [SerializeField]
    [Range(0.0f, 0.99f)]
    private float moveSmoothness;

    private PlayerControllsBehaviour controllsBehaviour;

    [SerializeField]
    private float maxRotationAngle = 60;

    [SerializeField]
    [Range(0, 1.0f)]
    private float rotationSmoothness = 0.5f;

    void Start()
    {
        controllsBehaviour = new KickOnReleaseBehaviour(touchArea);
        controllsBehaviour.kickBallAction += OnKickBallAction;
    }

    void OnKickBallAction()
    {
        var player = GetComponent<PlayerController>();
        player.KickBall(Vector3.up);
    }

    Vector3 GetTargetWorldPosition()
    {
        // The player's offset from movementOffset is added, so that point, rather than the
        // player's pivot, lands under the finger.
        Vector3 worldPoint = Camera.main.ScreenToWorldPoint(controllsBehaviour.TargetPosition) +
            (transform.position - movementOffset.position);
        worldPoint.z = 0;
        return worldPoint;
    }
        
    private void FixedUpdate()
    {
        controllsBehaviour.Update();

        var position = transform.position;

        Quaternion targetRotation = Quaternion.identity;
        if(controllsBehaviour.DoMoveToTarget)
        {
            Vector3 worldPoint = GetTargetWorldPosition();

            //linear movement to target
            Vector3 movement = worldPoint - position;
            //rotation on movement
            float angle = Mathf.Clamp((position.x-worldPoint.x)*20,-maxRotationAngle,maxRotationAngle);
            // Tilt is 20 degrees per unit of horizontal gap, clamped to maxRotationAngle; e.g. a
            // target 1 unit to the right gives -20.
            targetRotation = Quaternion.Euler(0,0, angle);

            var rb = gameFieldController.GetComponent<Rigidbody2D>();
            var forwardSpeed = rb.velocity;
            movement *= 10;
            // Lower moveSmoothness means faster approach, down to 0.2, where the player reaches the
            // target in one 0.02 s physics step; lower values, the default 0 among them, move as 0.2.
            movement *= 1/Mathf.Max(moveSmoothness, 0.2f);
            // Adding the field's velocity makes the approach relative to the moving field.
            movement += new Vector3(forwardSpeed.x, forwardSpeed.y);

            GetComponent<Rigidbody2D>().velocity = movement;
        }
        else
        {
            // Without a target, the player simply travels with the field.
            GetComponent<Rigidbody2D>().velocity = gameFieldController.GetComponent<Rigidbody2D>().velocity;
        }

        // Clamps the position read at the start of this step, before the new velocity is applied.
        transform.position = gameFieldController.ClampPlayerPosition(position);

        // Turns at most π·(1 - rotationSmoothness) degrees per step, about 1.57 at the default
        // 0.5.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, Mathf.PI * (1-rotationSmoothness));
    }
}
