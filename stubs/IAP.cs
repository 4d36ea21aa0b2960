// Stand-in for the in-app store: it always answers unpaid. Prices come from the catalogue that the
// host gives it; only a test's own call (MarkBought) marks a product bought. Not the real store.
using System.Collections.Generic;
using UnityEngine;

public class IAP
{
    public static readonly IAP Instance = new IAP();
    readonly Dictionary<string, string> prices = new Dictionary<string, string>();
    readonly HashSet<string> bought = new HashSet<string>();

    public void Setup(Dictionary<string, string> catalogue)
    {
        prices.Clear();
        bought.Clear();
        foreach (var p in catalogue) prices[p.Key] = p.Value;
    }

    public void MarkBought(string productId) { bought.Add(productId); }

    public bool productStatusByID(string productId) { return bought.Contains(productId); }

    public string getPriceByID(string productId) { return prices.TryGetValue(productId, out var price) ? price : string.Empty; }

    public void BuyProductID(string productId)
    {
        if (!prices.ContainsKey(productId)) throw new KeyNotFoundException("No product " + productId);
        Debug.Log("Store: purchase of " + productId + " not paid");
    }
}
