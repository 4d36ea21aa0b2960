/*
 * Shop entry for a skin that becomes available once its achievement, or its parent skin pack, is
 * unlocked. While highlighted it previews the skin on the player with the ball hidden. Selecting
 * it saves the skin in PlayerPrefs, and leaving restores whatever skin is saved there. A
 * per-achievement PlayerPrefs flag records whether the unlocked item has been seen.
 */
using UnityEngine;
using UnityEngine.Events;

using FootballHero;

public sealed class AchievementShopItem : ShopItem
{
	[SerializeField]
	private RuntimeAnimatorController skin;
	[SerializeField]
	private Achievement achievement;
	[SerializeField]
	private SkinPackShopItem parentPack;

	public override Color TitleLabelColor {
		get {
			return parentPack == null ? base.TitleLabelColor : parentPack.TitleLabelColor;
		}
	}

	public override bool Hidden {
		get { return false; }
	}

	public override bool Active {
		get {
			// An unlocked parent pack makes this item available whatever its own achievement's
			// state.
			return ( parentPack != null && parentPack.Unlocked ) || achievement.Unlocked;
		}
	}

	public override string Description {
		get {
			return Active ? l10n.LString.Translate("KEY_SHOP_UNLOCKED") : base.Description;
		}
	}

	public override string ButtonText {
		get { return l10n.LString.Translate("KEY_SHOP_SELECT"); }
	}

	public override bool IsNewItem {
		get {

			// A stored 1 means ResetNewFlag already ran, so the item stops counting as new even
			// while unlocked.
			int val = PlayerPrefs.GetInt( "achievement_" + achievement.Id, 0 );
			if ( val == 1 ) {
				return false;
			}

			return ( parentPack != null && parentPack.Unlocked ) || achievement.Unlocked;
		}
	}

	public override void ResetNewFlag() {

		if ( IsNewItem ) {
			PlayerPrefs.SetInt( "achievement_" + achievement.Id, 1 );
		}

	}

	public override void BecameActive() {
		PlayerController.Instance.SetBallHidden(true);
		PlayerController.Instance.LoadSkin(skin.name);
	}

	public override bool Selected() {
		PlayerPrefs.SetString("skin", skin.name);
        PlayerPrefs.SetString("skin_display_name", title.Key);
        return true;
	}

	public override void BecameInactive() {
		PlayerController.Instance.SetBallHidden(false);
        PlayerController.Instance.LoadSkin(PlayerPrefs.GetString("skin"));
    }

}
