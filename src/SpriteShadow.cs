/*
 * Keeps a shadow sprite at the target's position plus offset, with the target's rotation. The
 * renderer is hidden whenever the target is inactive in the hierarchy, and with no target nothing
 * changes.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteShadow : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    private SpriteRenderer spriteRenderer;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        // Running this once here places the shadow as soon as the component starts.
        LateUpdate();
    }

    void LateUpdate()
    {
        if (target != null)
        {
            bool ballActive = target.gameObject.activeInHierarchy;

            if (ballActive)
            {
                transform.position = target.position + offset;
                transform.rotation = target.rotation;
            }

            spriteRenderer.enabled = ballActive;
        }
    }
}
