/*
 * Drag control for the player. A touch stores the anchor, and each move turns the horizontal drag
 * distance into a clamped sideways speed that also tilts the player. On release the player stops
 * and kicks along its tilt if kickOnRelease is set or the finger ended far enough below the start.
 * The inversion setting is kept in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(PlayerController))]
public class PlayerAnchorController : MonoBehaviour 
{
	[SerializeField] GameFieldController gameFieldController;
	[SerializeField] GameFieldTouchArea touchArea;

    [SerializeField] float kickDistance = 1;
    [SerializeField] float maxRotationAngle = 60;
    [SerializeField] [Range(0f, 1f)] float rotationSmoothness = 0.5f;
    [SerializeField] float horizontalMovementSensitivity = 1;
    [SerializeField] float maxHorizontalSpeed = 3;
    [SerializeField] bool kickOnRelease = false;
    
    public bool inversed = true;

    private Vector2 firstTouchPosition;

	private float hmovementSpeed = 0;
	
	private Rigidbody2D rig2D;
	
	private bool freeMovement = true;
	PlayerController playerController;
	
	public static PlayerAnchorController instance;
	
	#region PlayerPrefs

	/// <summary>
	/// Stored as 1 or 0; a missing key reads as 0, so inversion is off by default.
	/// </summary>
	public static bool inversedControll
	{
		set { PlayerPrefs.SetInt("inverseControll", value ? 1 : 0); }
		get { return PlayerPrefs.GetInt("inverseControll") == 0 ? false : true; }
	}
	#endregion

	private void Awake()
	{
		instance = this;
	}
	
	private void OnDestroy()
	{
		instance = null;
	}
	
    private void Start()
    {
		// The field's default of true is replaced here with the stored setting.
		inversed = inversedControll;
		
		touchArea.onTouchStarted += OnTouchStarted;
		touchArea.onTouchFinished += OnTouchFinished;
		touchArea.onTouchMove += OnTouchMove;
		
		rig2D = GetComponent<Rigidbody2D>();
		
		playerController = GetComponent<PlayerController>();
	}
	
	void Update()
	{
		transform.position = gameFieldController.ClampPlayerPosition(transform.position);
		
		
		if(freeMovement)
		{
			float targetAngle = (-hmovementSpeed / maxHorizontalSpeed) * maxRotationAngle;
			Quaternion rotation = Quaternion.Euler(0, 0, targetAngle);
			
			// While not dragging, hmovementSpeed is 0 after EndMove, so the player turns back
			// upright by at most PI degrees times (1 - smoothness) per frame; with 0.5 that is
			// about 1.57 degrees.
			transform.rotation = Quaternion.RotateTowards(transform.rotation, rotation, Mathf.PI * (1 - rotationSmoothness));
		}
		else
		{
            float slomoModifier = SlomoController.Instance.AffectsPlayer ? SlomoController.Instance.TimeModifier : 1;
			float targetAngle = (-hmovementSpeed / maxHorizontalSpeed) * maxRotationAngle;
			transform.rotation = Quaternion.Euler(0, 0, targetAngle);
			
            rig2D.velocity = (new Vector3(hmovementSpeed * slomoModifier, 0, 0));
		}
	}

    private static float GetHorizontalSpeedMultiplier()
    {
        // Screen.dpi is 0 when unknown; falling back to 96 makes the multiplier 1.
        const float oldDeviceDpi = 96f;
        float dpi = Screen.dpi;
        if (dpi == 0)
        {
            dpi = oldDeviceDpi;
        }

        return oldDeviceDpi / dpi;
    }
	
	public void SetInversed(bool value)
	{
		inversedControll = value;
		inversed = value;
	}
	
    public void StartMove(Vector2 anchor)
    {
        freeMovement = false;
        firstTouchPosition = anchor;
    }
    public void Move(Vector2 position)
    {
        // Growth is exponential: at 96 dpi a 100 pixel drag gives 2^1 - 1 = 1 times the
        // sensitivity, and 300 pixels gives 7, which the default clamp cuts to 3. Without
        // inversion the player moves the same way as the finger.
        float horisontalDifference = (firstTouchPosition.x - position.x) * GetHorizontalSpeedMultiplier() / 100;
		horisontalDifference = inversed ? horisontalDifference : -horisontalDifference;
        hmovementSpeed = Mathf.Sign(horisontalDifference) * (Mathf.Pow(2, Mathf.Abs(horisontalDifference)) - 1) * horizontalMovementSensitivity;
		hmovementSpeed = Mathf.Clamp(hmovementSpeed, -maxHorizontalSpeed, maxHorizontalSpeed);
	}
    public void EndMove()
    {
		freeMovement = true;
		rig2D.velocity = Vector3.zero;
		hmovementSpeed = 0;
    }

    private void OnTouchStarted(PointerEventData eventData)
    {
        StartMove(eventData.position);
    }

    private void OnTouchFinished(PointerEventData eventData)
    {
        EndMove();
        
        // Positive when the finger ended below its start in world space; firstTouchPosition is
        // still set because EndMove does not clear it.
        float verticalDifference = Camera.main.ScreenToWorldPoint(firstTouchPosition).y -
                        Camera.main.ScreenToWorldPoint(eventData.position).y;
        if(kickOnRelease || verticalDifference > kickDistance)
        {
            Vector3 kickDirection = transform.rotation * Vector3.up;
            playerController.KickBall(kickDirection);            
        }
    }

    private void OnTouchMove(PointerEventData eventData)
    {
        Move(eventData.position);
    }
}
