/*
 * Copies the inspector list into a static language-to-font dictionary in Awake, shared by all
 * instances; a later entry for the same language replaces an earlier one.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UILocalizedFont
{
    public string language;
    public UIFont font;
}

public class LocalizedFontSettings : MonoBehaviour
{
    public List<UILocalizedFont> fonts;
    public static Dictionary<string, UIFont> Fonts = new Dictionary<string, UIFont>();

    void Awake()
    {
        foreach (var font in fonts)
        {
            Fonts[font.language] = font.font;
        }
    }

}
