/*
 * Shop entry for a purchasable skin pack, whose unlocked state comes from the IAP product status
 * for itemId. Once bought it is hidden and inactive, and its description changes from the price to
 * an unlocked label. While active, it swaps the player for a preview of the pack at the player's
 * position.
 */
using System;
using UnityEngine;

public class SkinPackShopItem : ShopItem
{
    [SerializeField]
    public string itemId;

    [SerializeField]
    private GameObject pack;
    private GameObject packInstance;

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
            return this.Unlocked;
        }
    }

    public override bool Active
    {
        get
        {
            return !this.Unlocked;
        }
    }

    public override string Description
    {
        get
        {
            return Unlocked ? l10n.LString.Translate("KEY_SHOP_UNLOCKED") : IAP.Instance.getPriceByID(itemId);
        }
    }

    public override string ButtonText
    {
        get
        {
            return l10n.LString.Translate("KEY_SHOP_UNLOCK");
        }
    }

    public bool Unlocked
    {
        get
        {
            return IAP.Instance.productStatusByID(itemId);
        }
    }

    public override void BecameActive()
    {
        PlayerController.Instance.gameObject.SetActive(false);
        // The preview is parented to the player's parent with its world position kept, so it stays
        // where the player was.
        packInstance = GameObject.Instantiate(pack, PlayerController.Instance.transform.position, Quaternion.identity) as GameObject;
        packInstance.transform.SetParent(PlayerController.Instance.transform.parent, true);
    }

    public override void BecameInactive()
    {
        PlayerController.Instance.gameObject.SetActive(true);
        Destroy(packInstance);
        packInstance = null;
    }

    public override bool Selected()
    {
        try 
        {
            IAP.Instance.BuyProductID(itemId);
        }
        catch (System.Exception e)
        {
            Debug.Log("SOOMLA: " + e.Message);
        }
        // Always returns false; this call only starts the purchase, and errors thrown by it are
        // logged rather than passed on.
        return false;
    }
}
