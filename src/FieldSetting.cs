/*
 * Asset describing one field look: a tile sprite, a background color, a marking prefab, and an
 * optional weather effect prefab with a 0 to 1 chance of appearing. Each value is exposed through
 * a read-only property.
 */
using UnityEngine;


public class FieldSetting : ScriptableObject
{
	[SerializeField]
	private Sprite tile;

	[SerializeField]
	private GameObject weatherVfx;

	[SerializeField]
	private Color backgroundColor;

	[SerializeField]
	private GameObject marking;

	/// <summary>
	/// GameFieldController spawns the weather only when Random.value is below this value, so 0
	/// disables it and higher values make it more likely.
	/// </summary>
	[SerializeField]
	[Range(0, 1)]
	private float precipitationProbability = 1f;

	public Sprite Tile
	{ 
		get
		{ 
			return tile;
		}
	}

	public Color BackgroundColor
	{
		get
		{
			return backgroundColor;
		}
	}

	public GameObject WeatherVFX
	{ 
		get
		{ 
			return weatherVfx;
		}
	}

	public GameObject Marking
	{
		get
		{
			return marking;
		}
	}

	public float PrecipitationProbability
	{
		get
		{
			return precipitationProbability;
		}
	}
}
