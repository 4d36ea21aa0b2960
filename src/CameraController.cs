using UnityEngine;

public class CameraController : MonoBehaviour
{
	[SerializeField]
	private GameFieldController gameField;
	[SerializeField]
	private Transform playerTransform;
	[SerializeField]
	[Range( 0.0f, 0.99f )]
	private float smoothness;
	private float velocity;

	void Awake() {
	}

	/// <summary>
	/// Only x follows the player, within the field's camera limit. smoothness is the SmoothDamp
	/// time, so lower values track more tightly. velocity carries between frames.
	/// </summary>
	void LateUpdate() {

		//horizontal position
		float playerX = playerTransform.position.x;
		float cameraX = transform.position.x;
		Vector3 newPosition = transform.position;
		newPosition.x = Mathf.SmoothDamp( cameraX, playerX, ref velocity, smoothness, float.PositiveInfinity, Time.deltaTime );

		transform.position = gameField.ClampCameraPosition( newPosition );
	}


}
