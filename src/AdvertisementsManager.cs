/*
 * Keeps one ads object alive across scene loads, initializes the ads service with gameId and
 * testMode in Start, and shows or hides the banner placement on request.
 */
using UnityEngine;
using UnityEngine.Advertisements;

/// Single ads manager kept across scenes; levels show and hide the banner through it.
public class AdvertisementsManager : MonoBehaviour
{
    public static AdvertisementsManager instance;

    public string gameId;
    public string placementId = "banner";
    public bool testMode = true;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else if (instance != this)
        {
            // A copy brought in by a later scene load removes its whole GameObject.
            Destroy(this.gameObject);
        }
    }

    private void Start()
    {
        Advertisement.Initialize(gameId, testMode);
    }

    public void showBanner()
    {
        Advertisement.Banner.Show(placementId);
    }

    public void hideBanner()
    {
        Advertisement.Banner.Hide();
    }
}
