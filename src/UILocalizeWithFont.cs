using UnityEngine;

[AddComponentMenu("NGUI/UI/Localize With Font")]
public class UILocalizeWithFont : MonoBehaviour
{
    public string key;
    private string currentKey = null;

    string mLanguage;
    bool mStarted = false;

    /// <summary>
    /// Localize the widget on enable, but only if it has been started already.
    /// </summary>

    void OnLocalize(Localization loc) { if (mLanguage != loc.currentLanguage) Localize(true); }
    void OnEnable() { if (mStarted && Localization.instance != null) Localize(false); }

    void Start()
    {
        mStarted = true;
        if (Localization.instance != null) Localize(false);
    }

    /// <summary>
    /// Perform the localization.
    /// </summary>

    public void Localize(bool isForce = false)
    {
        // Skips work when the key is unchanged unless forced; a language change forces it.
        if (currentKey == key && !isForce) return;

        Localization loc = Localization.instance;
        UIWidget w = GetComponent<UIWidget>();
        UILabel lbl = w as UILabel;
        UISprite sp = w as UISprite;

        // If no localization key has been specified, use the label's text as the key
        if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null) key = lbl.text;

        // Falls back to the GameObject name when there is still no key.
        if (string.IsNullOrEmpty(key)) key = w.name;
        string val = loc.Get(key);

        if (lbl != null)
        {
            // Always uses the third font reference, regardless of language.
            if (DevicesLanguageChecking.instance != null) lbl.font = DevicesLanguageChecking.instance.fontReferences[2];
            lbl.text = val;
        }
        else if (sp != null)
        {
            sp.spriteName = val;
            sp.MakePixelPerfect();
        }

        // Remember the language we've been localized to
        mLanguage = loc.currentLanguage;
        // Stored so the next call with the same key returns early.
        currentKey = key;
    }
}
