/*
 * Shop entry for a skin that is always shown and always selectable. While highlighted it previews
 * its skin with the ball hidden, selecting it saves the skin name and title key to PlayerPrefs,
 * and leaving it restores the saved skin.
 */
using UnityEngine;
using l10n;

public sealed class DefaultSkinShopItem : ShopItem
{
	[SerializeField]
	private RuntimeAnimatorController skin;

	public override bool Hidden
	{
		get
		{
			return false;
		}
	}

	public override bool Active
	{
		get
		{
			return true;
		}
	}

	public override string ButtonText
	{
		get
		{
			return LString.Translate("KEY_SHOP_SELECT");
		}
	}

	public override void BecameActive()
	{
		PlayerController.Instance.SetBallHidden(true);
		PlayerController.Instance.LoadSkin(skin.name);
	}

	public override bool Selected()
	{
		PlayerPrefs.SetString("skin", skin.name);
		PlayerPrefs.SetString("skin_display_name", this.title.Key);
		return true;
	}

	public override void BecameInactive()
	{
		PlayerController.Instance.SetBallHidden(false);
		// Reloads whatever is stored under "skin", which is this skin if Selected ran.
		PlayerController.Instance.LoadSkin(PlayerPrefs.GetString("skin"));
	}
}
