/*
 * Shows a set of takeover images only when the number of ads reported by MunerisController equals
 * this set's SetCount; otherwise its buttons and layout are hidden. Each image URL is downloaded
 * in its own coroutine, so the downloads run in parallel, and each result becomes the sprite of
 * the Image with the same index. Disabling hides the layout and the canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class FeatureTakeOverImageSet : MonoBehaviour {
    public int SetCount;
    public GameObject Canvas;
    public GameObject LayoutGameObject;
    public List<Image> Images;
    public List<GameObject> TakeoverButtons;
    void OnEnable()
    {
        Canvas.SetActive(true);
        if (MunerisController.GetInstance().HasAdsCount() == SetCount)
        {
            TakeoverButtons.ForEach(b => b.SetActive(true));
            LayoutGameObject.SetActive(true);
            LoadTakeOverImage();
        }
        else
        {
            TakeoverButtons.ForEach(b => b.SetActive(false));
            LayoutGameObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        LayoutGameObject.SetActive(false);
        Canvas.SetActive(false);
    }

    void LoadTakeOverImage()
    {
        for (int i = 0; i < Images.Count; i++)
        {
            // Image i is paired with URL i, so the URL list needs at least as many entries as
            // Images.
            StartCoroutine(LoadTakeOverImageHelper(i));
        }
    }
    IEnumerator LoadTakeOverImageHelper(int index)
    {
        WWW www = new WWW(MunerisController.GetInstance().GetAdsImageUrls()[index]);
        yield return www;
        // A failed download has no image to show; the texture is read once, as each read makes one.
        Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
        if (texture != null)
        {
            Sprite sprite = new Sprite();
            // Uses the whole texture with its pivot at the bottom-left corner.
            sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
            Images[index].sprite = sprite;
        }
        // Releases the download's resources once the texture has been read, or has failed to load.
        www.Dispose();
    }
}
