/*
 * Applies the current language to the assigned Text and TextMeshPro arrays through UtilsCustom on
 * Start, on every enable and whenever changeLanguage is called; null arrays are skipped.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LanguageChangeItems : MonoBehaviour
{
    public Text[] allText;
    public TextMeshProUGUI[] allTextMesh;
    private UtilsCustom utils = new UtilsCustom();
    // Start is called before the first frame update
    void Start()
    {
        SetLanguage();
    }

    private void SetLanguage() {
        if (allText != null)
        {
            utils.setLanguageToTexts(allText);
        }
        if (allTextMesh != null)
        {
            utils.setLanguageToTexts(allTextMesh);
        }
    }

    public void changeLanguage() {
        SetLanguage();
    }

    /// <summary>
    /// OnEnable runs before Start, so the first activation applies the language twice.
    /// </summary>
    private void OnEnable()
    {
        SetLanguage();
    }
}
