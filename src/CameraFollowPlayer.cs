/*
 * Moves the camera each frame toward the target's position raised by offsetY, keeping the camera's
 * own z.
 */
using UnityEngine;

public class CameraFollowPlayer : MonoBehaviour
{
    [SerializeField]
    private Transform targetTransform;
    [SerializeField]
    [Range(0.001f, 10.0f)]
    private float smoothness = 0.8f;
    [SerializeField]
    private float offsetY;

    private Vector3 offset;
    private float velocity;

    void Start() {

        offset = transform.position - targetTransform.position;
        offset.z = 0.0f;

    }

    void LateUpdate() {
        Vector3 position = new Vector3(targetTransform.position.x, targetTransform.position.y + offsetY, transform.position.z);
        // Example: with smoothness 0.8 at 60 fps, the camera closes about 1.3% of the gap each
        // frame.
        transform.position = Vector3.Lerp(transform.position, position, smoothness * Time.deltaTime);
    }
}
