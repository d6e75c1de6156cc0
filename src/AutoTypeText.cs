using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Types a text into textComponent one letter every letterPause seconds. Set while the object is
/// inactive, the typing starts when it is enabled.
/// </summary>
public class AutoTypeText : MonoBehaviour
{
    public TextMeshProUGUI textComponent;
    public float letterPause = 0.05f;

    private string message;
    private IEnumerator typing;

    public void SetAutoText(string text)
    {
        message = text;

        if (gameObject.activeInHierarchy)
        {
            startTyping();
        }
    }

    void OnEnable()
    {
        if (message != null)
        {
            startTyping();
        }
    }

    private void startTyping()
    {
        if (typing != null)
        {
            StopCoroutine(typing);
        }

        typing = TypeText();
        StartCoroutine(typing);
    }

    private IEnumerator TypeText()
    {
        textComponent.text = string.Empty;

        foreach (char letter in message)
        {
            textComponent.text += letter;
            yield return new WaitForSeconds(letterPause);
        }
    }
}
