/*
 * Makes UI elements fully transparent by setting their color's alpha to zero while keeping red,
 * green and blue. It acts on the direct children of this object, or on those of each object in
 * setInvisibleGameObjects when useDefinedObjects is set. Grandchildren and the listed objects
 * themselves are left untouched. The pass runs from Awake or OnEnable, depending on their flags,
 * or when SetGameObjectsInvisibles is called.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OnEnableInvisible : MonoBehaviour
{
    [Header("Set Invisible When:")]
    public bool onAwake;
    public bool onEnable;
    [Header("")]
    public bool useDefinedObjects;
    public GameObject[] setInvisibleGameObjects;

	// Use this for initialization
    private void Awake()
    {
        if (onAwake)
        {
            DoInvisible();
        }
    }

    /// <summary>
    /// Unity calls OnEnable on every activation, so with onEnable set the children are faded again
    /// each time this object is re-enabled.
    /// </summary>
    private void OnEnable()
    {
        if (onEnable)
        {
            DoInvisible();
        }
    }

    public void SetGameObjectsInvisibles()
    {
        DoInvisible();
    }

    private void DoInvisible()
    {
        if (useDefinedObjects)
        {
            foreach (var item in setInvisibleGameObjects)
            {
                // Iterating a Transform yields only its immediate children.
                foreach (Transform child in item.transform)
                {
                    SetInvisible(child.gameObject);
                }
            }
        }
        else
        {
            foreach (Transform child in transform)
            {
                SetInvisible(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Text, TextMeshProUGUI, Image and RawImage are checked separately, so a child carrying
    /// several of them has each one faded. A child with none of them is left as is.
    /// </summary>
    private void SetInvisible(GameObject child)
    {
        Text childText = child.GetComponent<Text>();
        TextMeshProUGUI childTextPro = child.GetComponent<TextMeshProUGUI>();
        Image childImage = child.GetComponent<Image>();
        RawImage childRawImage = child.GetComponent<RawImage>();
        if (childText != null)
        {
            childText.color = new Color(childText.color.r, childText.color.g, childText.color.b, 0/255f);
        }
        if (childTextPro != null)
        {
            childTextPro.color = new Color(childTextPro.color.r, childTextPro.color.g, childTextPro.color.b, 0/255f);
        }
        if (childImage != null)
        {
            childImage.color = new Color(childImage.color.r, childImage.color.g, childImage.color.b, 0/255f);
        }
        if (childRawImage != null)
        {
            childRawImage.color = new Color(childRawImage.color.r, childRawImage.color.g, childRawImage.color.b, 0/255f);
        }
    }
}
