/*
 * Keeps five price labels showing store prices: Start sets fixed fallback strings, subscribes to
 * price updates and applies any prices already known, onPriceUpdated replaces each string whose
 * key exists, and Update copies the strings to the labels every frame.
 */
using UnityEngine;

public class LocalizedPrice : MonoBehaviour
{
    public UILabel coin1;
    public UILabel coin2;
    public UILabel coin3;
    public UILabel coin4;
    public UILabel coin5;
    public string str1;
    public string str2;
    public string str3;
    public string str4;
    public string str5;

    /// <summary>
    /// Start overwrites any inspector values with these fixed prices, until the store's local
    /// prices arrive.
    /// </summary>
    void Start()
    {
        str1 = "USD 1.99";
        str2 = "USD 4.99";
        str3 = "USD 19.99";
        str4 = "USD 49.99";
        str5 = "USD 99.99";
        MunerisCallback.onPriceUpdated += onPriceUpdated;
        onPriceUpdated();
    }

    void OnDestroy()
    {
        MunerisCallback.onPriceUpdated -= onPriceUpdated;
    }

    void onPriceUpdated()
    {
        System.Collections.Generic.Dictionary<string, string> prices = MunerisCallback.iapPackagePriceDict;
        // A missing key leaves the previous string, so a partial update mixes store and fallback
        // prices.
        if (prices.ContainsKey("coins1")) str1 = prices["coins1"];
        if (prices.ContainsKey("coins2")) str2 = prices["coins2"];
        if (prices.ContainsKey("coins3")) str3 = prices["coins3"];
        if (prices.ContainsKey("coins4")) str4 = prices["coins4"];
        if (prices.ContainsKey("coins5")) str5 = prices["coins5"];
    }

    /// <summary>
    /// Copying every frame makes a price change appear on the next frame without other code
    /// touching the labels.
    /// </summary>
    void Update()
    {
        coin1.text = str1;
        coin2.text = str2;
        coin3.text = str3;
        coin4.text = str4;
        coin5.text = str5;
    }
}
