/*
 * Fills a news panel from one News: title text and size, optional colours and the cover's aspect
 * mode, then downloads the cover in a coroutine. The animator's show flag brings the panel in.
 * nextNews hides and deactivates it and asks the PreLoad for the next entry. readNews opens the
 * entry's content link.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// The news panel: shows one News (title, colours, cover image) and leads on to the next one.
public class LoadImage : MonoBehaviour
{
    public PreLoad preload;
    public bool isActive;

    [Header("Panel")]
    public Text textTitle;
    public Image imagePrimary;
    public Image imageSecondary;
    public RawImage coverImage;
    public AspectRatioFitter coverFitter;

    private News news;

    public void setContent(News news)
    {
        this.news = news;
        textTitle.text = news.title;
        // titleTextSize must be an integer string: "24" gives size 24, anything else throws before
        // the colours and cover are set.
        textTitle.fontSize = int.Parse(news.titleTextSize);
        if (news.colorTextRGB != string.Empty) textTitle.color = parseColor(news.colorTextRGB);
        if (news.colorPrimaryRGB != string.Empty) imagePrimary.color = parseColor(news.colorPrimaryRGB);
        if (news.colorSecondaryRGB != string.Empty) imageSecondary.color = parseColor(news.colorSecondaryRGB);
        // The name must match an AspectMode member exactly, such as "EnvelopeParent", because
        // Enum.Parse here is case-sensitive and throws otherwise.
        coverFitter.aspectMode = (AspectRatioFitter.AspectMode)Enum.Parse(typeof(AspectRatioFitter.AspectMode), news.coverImageFitType);
        StartCoroutine(downloadCover(news.coverImageUrl));
    }

    public void showThisNews()
    {
        GetComponent<Animator>().SetBool("show", true);
    }

    public void nextNews()
    {
        GetComponent<Animator>().SetBool("show", false);
        isActive = false;
        // Deactivating the object stops its coroutines, so a cover still downloading is abandoned.
        gameObject.SetActive(false);
        preload.showNextNews();
    }

    public void readNews()
    {
        Application.OpenURL(news.contentUrl);
    }

    // "r,g,b" with values 0-255, e.g. "255,128,0".
    private Color parseColor(string rgb)
    {
        string[] parts = rgb.Split(',');
        // "255,128,0" gives (1, 0.502, 0); fewer than three parts or a non-integer part throws.
        return new Color(int.Parse(parts[0]) / 255f, int.Parse(parts[1]) / 255f, int.Parse(parts[2]) / 255f);
    }

    private IEnumerator downloadCover(string url)
    {
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
        yield return request.SendWebRequest();
        if (!string.IsNullOrEmpty(request.error))
        {
            // On failure the previous cover texture stays and the error is only logged.
            Debug.Log("LoadImage cover " + url + ": " + request.error);
        }
        else
        {
            coverImage.texture = DownloadHandlerTexture.GetContent(request);
        }
    }
}
