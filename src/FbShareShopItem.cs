/*
 * Premium shop skin that unlocks once the player has followed its link or once its parent pack is
 * unlocked. While locked, the button asks for a Facebook like, and selecting sets the "fb_like"
 * flag and opens url without choosing the skin. Once unlocked it acts like a plain skin entry and
 * saves the skin and title key. Highlighting previews the skin, and leaving restores the saved
 * one.
 */
using UnityEngine;
using l10n;

public class FbShareShopItem : ShopItem
{
	[SerializeField]
	private RuntimeAnimatorController skin;

	[SerializeField]
	private SkinPackShopItem parentPack;

	[SerializeField]
	private string url;

	public override bool IsPremium
	{
		get
		{
			return true;
		}
	}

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

	private bool Unlocked
	{
		get
		{
			// Selected sets the flag before opening the URL, so the skin reads as unlocked from
			// then on, whatever happens on the opened page.
			return PlayerPrefs.GetInt ("fb_like", 0) == 1 || (parentPack == null ? false : parentPack.Unlocked);
		}
	}

	public override string Description
	{
		get
		{
			return Unlocked ? LString.Translate ("KEY_SHOP_UNLOCKED") : base.Description;
		}
	}

	public override Color TitleLabelColor
	{
		get
		{
			return parentPack == null ? base.TitleLabelColor : parentPack.TitleLabelColor;
		}
	}

	public override string ButtonText
	{
		get
		{
			return Unlocked ? LString.Translate("KEY_SHOP_SELECT") : LString.Translate ("KEY_SHOP_FB_LIKE");
		}
	}

	public override void BecameActive()
	{
		PlayerController.Instance.SetBallHidden(true);
		PlayerController.Instance.LoadSkin(skin.name);
	}

	public override bool Selected()
	{
		if (Unlocked) {
			PlayerPrefs.SetString ("skin", skin.name);
			PlayerPrefs.SetString ("skin_display_name", this.title.Key);
			return true;
		}

		PlayerPrefs.SetInt ("fb_like", 1);
		Application.OpenURL (url);
		// Returning false reports that no skin was chosen on this tap.
		return false;
	}

	public override void BecameInactive()
	{
		PlayerController.Instance.SetBallHidden(false);
		PlayerController.Instance.LoadSkin(PlayerPrefs.GetString("skin"));
	}
}
