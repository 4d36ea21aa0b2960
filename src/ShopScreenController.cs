using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop: steps through the items that aren't hidden, previewing each, and shows its title,
/// description, button text and marks. The button acts only on an active item; a selection that
/// finishes at once goes back to the game, as closing does.
/// </summary>
public class ShopScreenController : MonoBehaviour
{
	[SerializeField]
	private ShopItem[] items;

	[SerializeField]
	private Text titleLabel;

	[SerializeField]
	private Text descriptionLabel;

	[SerializeField]
	private Text buttonLabel;

	[SerializeField]
	private Button selectButton;

	[SerializeField]
	private GameObject premiumMark;

	[SerializeField]
	private GameObject newMark;

	private int current = -1;

	void Start()
	{
		Step (1);
	}

	public void Next()
	{
		Step (1);
	}

	public void Previous()
	{
		Step (-1);
	}

	/// <summary>
	/// Moves to the next item in the direction that isn't hidden, wrapping around.
	/// </summary>
	private void Step(int direction)
	{
		if (current >= 0) {
			items[current].BecameInactive ();
		}

		int index = current;
		do {
			index = (index + direction + items.Length) % items.Length;
		} while (items[index].Hidden && index != current);

		current = index;
		items[current].BecameActive ();
		ShowItem ();
	}

	private void ShowItem()
	{
		ShopItem item = items[current];

		titleLabel.text = item.Title;
		titleLabel.color = item.TitleLabelColor;
		descriptionLabel.text = item.Description;
		buttonLabel.text = item.ButtonText;
		selectButton.interactable = item.Active;
		premiumMark.SetActive (item.IsPremium);
		newMark.SetActive (item.IsNewItem);
		item.ResetNewFlag ();
	}

	public void Select()
	{
		if (items[current].Selected ()) {
			Close ();
		} else {
			ShowItem ();
		}
	}

	public void Close()
	{
		items[current].BecameInactive ();
		GameController.Instance.ReplaceTopScene ("Game");
	}
}
