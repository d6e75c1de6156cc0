/*
 * Scrolls server messages one at a time from right to left inside this object's rect, cycling
 * through the list Holder received from the loading scene. Start measures the container, takes the
 * messages and their language, and runs the single ScrollText coroutine created in Awake. Each
 * time a message has fully left past the left edge, the coroutine resets the position and asks
 * SetMessages for the next one. Messages show only while their language matches GameManager's
 * current language, so a language change hides them from the next cycle on. OnDisable and OnEnable
 * stop and restart the same enumerator, so scrolling resumes where it stopped.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System.Collections.Generic;

public class ScrollingText : MonoBehaviour
{
    public float scrollSpeed = 10f;
    public float offset;

    public TextMeshProUGUI textMeshProComponent;
    public List<string> messages = new List<string>();

    private RectTransform textRectTransform;
    private float containerStartX, containerEndX;
    private bool showMessage = true;
    private IEnumerator _scrollText;
    private string currentMessagesLanguage;
    private int messagesCurrentIndex = 0;
    private bool startCalled = false;
    /// <summary>
    /// Raised by SetMessages so the coroutine re-measures the text width on its next pass, once the
    /// new text is in place.
    /// </summary>
    private bool newMessage;

    private void Awake()
    {
        textRectTransform = textMeshProComponent.GetComponent<RectTransform>();
        _scrollText = ScrollText();
    }

    void Start()
    {
        // Find the World Space corners of the outer container.
        RectTransform containerRectTransform = this.GetComponent<RectTransform>();
        Vector3[] containerCorners = new Vector3[4];
        containerRectTransform.GetWorldCorners(containerCorners);
        // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so indexes 0 and 3
        // give the left and right edges.
        containerStartX = containerCorners[0].x;
        containerEndX = containerCorners[3].x;

        // Falls back to GameManager's language and then to a fixed string when neither value is
        // available.
        currentMessagesLanguage = Holder.CurrentMessagesLanguage != null ? Holder.CurrentMessagesLanguage : GameManager.instance != null ? GameManager.instance.currentLanguage : "TODOS_NULOS";
        this.messages = Holder.ServerMessages;

        if (this.messages == null)
        {
            if (_scrollText != null)
            {
                StopCoroutine(_scrollText);
            }
            this.enabled = false;
        }

        this.startCalled = true;
        this.SetMessages();
        StartCoroutine(_scrollText);
    }

    private void SetMessages()
    {
        this.newMessage = true;
        // The check runs again at every wrap, so messages appear or hide at the start of a cycle,
        // never mid-scroll.
        if (this.currentMessagesLanguage.Equals(GameManager.instance.currentLanguage) && this.messages != null && this.messages.Count > 0)
        {
            this.showMessage = true;
            // The text starts transparent. The coroutine re-measures the width of each new message
            // and makes it opaque.
            this.textMeshProComponent.color = new Color(this.textMeshProComponent.color.r, this.textMeshProComponent.color.g, this.textMeshProComponent.color.b, 0);
            this.textMeshProComponent.text = this.messages[this.messagesCurrentIndex];
            this.messagesCurrentIndex++;
            // The index wraps, so with three messages the order is 0, 1, 2, 0.
            if (this.messagesCurrentIndex >= this.messages.Count)
            {
                this.messagesCurrentIndex = 0;
            }
            Debug.Log(this.messages.Count + "--" + this.messagesCurrentIndex);
            Debug.Log(currentMessagesLanguage + "--" + GameManager.instance.currentLanguage);
        }
        else
        {
            this.showMessage = false;
            this.textMeshProComponent.text = string.Empty;
            this.textMeshProComponent.color = new Color(this.textMeshProComponent.color.r, this.textMeshProComponent.color.g, this.textMeshProComponent.color.b, 0);
        }
    }

    IEnumerator ScrollText()
    {
        // Calculate the width of the text object by taking the difference of its left and right corners in world space.
        float textWidth = 0;
        float scrollPosition = 0;

        textRectTransform.anchoredPosition = new Vector3(
           scrollPosition,
           textRectTransform.anchoredPosition.y,
           textRectTransform.anchoredPosition3D.z
           );
        Vector3[] textCorners = new Vector3[4];
        textRectTransform.GetWorldCorners(textCorners);
        float textStartX = textCorners[0].x;
        float textEndX = textCorners[3].x;
        // The width is the distance between the rect's left and right edges in world space,
        // matching the units of containerStartX.
        textWidth = textEndX - textStartX;

        while (true)
        {
            // Set the anchored position of the text object to the scroll position
            textRectTransform.anchoredPosition = new Vector3(
                    scrollPosition,
                    textRectTransform.anchoredPosition.y,
                    textRectTransform.anchoredPosition3D.z
                    );

            if (this.newMessage)
            {
                this.newMessage = false;
                Vector3[] textCorners2 = new Vector3[4];
                textRectTransform.GetWorldCorners(textCorners2);
                textStartX = textCorners2[0].x;
                textEndX = textCorners2[3].x;
                textWidth = textEndX - textStartX;
                if (showMessage)
                {
                    this.textMeshProComponent.color = new Color(this.textMeshProComponent.color.r, this.textMeshProComponent.color.g, this.textMeshProComponent.color.b, 1);
                }
            }

            // Check if the text's last part has gone offscreen
            // If yes, then go back to initial position
            float textLastPartWorldSpacePos =
                (textRectTransform.transform.position.x + textWidth) + offset;
            // offset widens the gap: a message is reset only after its right edge plus offset has
            // passed the container's left edge.
            if (textLastPartWorldSpacePos <= containerStartX)
            {
                scrollPosition = 0;
                this.SetMessages();
            }

            // Update the scroll position
            scrollPosition -= scrollSpeed * Time.deltaTime;

            yield return null;
        }
    }

    private void OnDisable()
    {
        if (_scrollText != null)
        {
            StopCoroutine(_scrollText);
        }
    }

    void OnEnable()
    {
        // Keeps the OnEnable that runs before Start from starting the coroutine before the
        // container edges and messages are set.
        if (this.startCalled)
        {
            StartCoroutine(_scrollText);
        }
    }
}
