using UnityEngine;

/// <summary>
/// A stretch of the field. It takes one of its field settings (tile, background, marking), hands
/// the goalkeeper its points, places power-ups and names the team that attacks on it.
/// </summary>
public class Stage : MonoBehaviour
{
	[SerializeField]
	private FieldSetting[] fields;

	[SerializeField]
	private Team team;

	[SerializeField]
	private SpriteRenderer tile;

	[SerializeField]
	private SpriteRenderer background;

	[SerializeField]
	private Transform[] powerupPoints;

	[SerializeField]
	private GameObject[] powerups;

	[SerializeField]
	private GoalKeeperController goalKeeper;

	[SerializeField]
	private Transform[] goalKeeperPoints;

	private FieldSetting fieldSetting;
	private GameObject marking;

	public FieldSetting[] Fields
	{
		get
		{
			return fields;
		}
	}

	public FieldSetting FieldSetting
	{
		get
		{
			return fieldSetting;
		}
	}

	public FieldSetting OverrideSettings
	{
		set
		{
			ApplySetting (value);
		}
	}

	public Team Team
	{
		get
		{
			return team;
		}
	}

	void Awake()
	{
		if (goalKeeper != null) {
			goalKeeper.MovePoints = goalKeeperPoints;
		}

		ApplySetting (fields[Random.Range (0, fields.Length)]);
	}

	private void ApplySetting(FieldSetting setting)
	{
		fieldSetting = setting;
		tile.sprite = setting.Tile;
		background.color = setting.BackgroundColor;

		if (marking != null) {
			Destroy (marking);
			marking = null;
		}

		if (setting.Marking != null) {
			marking = Instantiate (setting.Marking) as GameObject;
			marking.transform.SetParent (transform, false);
		}
	}

	/// <summary>
	/// Each power-up point gets one of the power-up prefabs, at random.
	/// </summary>
	public void SpawnPowerups()
	{
		for (int i = 0; i < powerupPoints.Length; i++) {
			GameObject powerup = Instantiate (powerups[Random.Range (0, powerups.Length)], powerupPoints[i].position, Quaternion.identity) as GameObject;
			powerup.transform.SetParent (transform, true);
		}
	}
}
