/*
 * Decides what happens before the game scene loads. Awake reads the stored privacy-policy consent;
 * while consent is missing the flow waits on the policy panel until buttonContinuePrivacyPolicy
 * records acceptance. Initialize then subscribes to the app and messages nodes of a Firebase
 * Realtime Database. ValueHandled parses the app node into updateInfo, newsList and badWords and
 * passes them to appInfoResponse through IMethodsCallbacks, which this class implements itself.
 * appInfoResponse then shows a disabled-game panel, an update panel or a chain of news panels
 * advanced by showNextNews, or it loads the Main scene. Server messages and bad words go on to
 * later scenes through the static Holder.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Firebase;
using Firebase.Database;
using Firebase.Unity.Editor;
using System;
using System.Collections.Generic;
using Proyecto26;
using RSG;

public class PreLoad : MonoBehaviour, IMethodsCallbacks
{
    /// <summary>
    /// When set in the Inspector, Awake wipes every PlayerPrefs key, including the privacy-policy
    /// consent and the stored country, so the whole first-run flow is shown again.
    /// </summary>
    public bool deleteAll;
    public const string PRIVACY_POLICY = "SHOW_PRIVACY_POLICY";
    private static string COUNTRY_WEB_SERVICE_URL = "http://ip-api.com/json";
    public const string GET_SERVER_INFO_CODE = "123";
    private string firebaseDatabaseUrl = "https://YOUR_FIREBASE_PROJECT_ID.firebaseio.com/";
    private FirebaseDatabase database;
    private DatabaseReference dataRef;
    private IMethodsCallbacks currentCallback;
    /// <summary>
    /// ValueHandled fills this with up to three keys, version, forceUpdate and message, each
    /// holding the string form of the server value; entries are overwritten but never removed
    /// between snapshots.
    /// </summary>
    private Dictionary<string, string> updateInfo = new Dictionary<string, string>();
    private string currentCode;
    private string updateMessage = string.Empty;
    private string updateVersion = string.Empty;
    /// <summary>
    /// Starts true, so the update panel is shown unless appInfoResponse finds a reason to clear it:
    /// the server entry is not True, or the server version equals Application.version.
    /// </summary>
    private bool forceUpdate = true;

    public GameObject panelLoading;
    public Text textTitleLoading;
    public GameObject[] loadingImages;

    public GameObject panelOptions;
    public Text textOptionContainerTitle;
    public GameObject[] buttons;

    /// <summary>
    /// Set once appInfoResponse has finished with an enabled app; after that ValueHandled ignores
    /// every further snapshot of the app node.
    /// </summary>
    private bool INICIADO = false;

    public GameObject privacyPolicy;
    public Toggle accept;
    public Text infoText;
    public Button buttonGoToSite, buttonContinue;

    public Transform ui;
    public GameObject panelNewsPrefab;
    public string privacyPolicyURL = string.Empty;
    /// <summary>
    /// Cached copy of the stored consent, read in Awake and used by Start to decide whether loading
    /// begins at once.
    /// </summary>
    private bool acceptedPrivacyPolicy = true;
    /// <summary>
    /// Index of the news panel on screen; ShowNews shows index 0 and each showNextNews call moves
    /// one forward.
    /// </summary>
    private int currentNews = 0;
    public int currentNewsLoaded;

    private UtilsCustom utils = new UtilsCustom();
    private List<News> newsList = new List<News>();
    private List<GameObject> newsGameObjectList = new List<GameObject>();
    public List<String> badWords = new List<String>();

    private void Awake()
    {
        //comprobamos si queremos borrar todas las prefc
        if (deleteAll)
        {
            PlayerPrefs.DeleteAll();
        }

        //comprobamos si tenemos que mostrar el privacy policy con sus contenidos y eventos
        if (!PlayerPrefs.HasKey(PreLoad.PRIVACY_POLICY))
        {
            // Seeding the key with Rejected sends a first launch through the policy panel.
            PlayerPrefs.SetString(PreLoad.PRIVACY_POLICY, "Rejected");
        }
        acceptedPrivacyPolicy = PlayerPrefs.GetString(PreLoad.PRIVACY_POLICY, "Rejected").Equals("Accepted");
        if (!acceptedPrivacyPolicy)
        {
            // Without consent the loading images are hidden and the policy panel is shown; Start
            // then skips Initialize, so nothing loads until the player accepts.
            utils.setLanguageToTextsByGivenName(new Text[] { textTitleLoading },
                new string[] { "TextLoadingAcceptPrivacyPolicy" });

            foreach (GameObject loadingImage in loadingImages)
            {
                loadingImage.SetActive(false);
            }
            privacyPolicy.SetActive(true);

            // With no policy URL there is nothing for LoadUrl to open, so its button is hidden.
            if (this.privacyPolicyURL.Equals(string.Empty))
            {
                this.buttonGoToSite.gameObject.SetActive(false);
            }
        }
        // The country lookup runs whether or not the policy has been accepted.
        getCountry();
    }

    private void getCountry()
    {
        // The sentinel marks an unknown country; a lookup is made only while the key is absent or
        // still holds it, so a stored code is reused on later launches.
        string currentCountry = PlayerPrefs.GetString("GAME_PLAYER_COUNTRY", "THERES_NOTHING_HERE");
        if (currentCountry == "THERES_NOTHING_HERE")
        {
            RestClient.Get<IpInformation>(COUNTRY_WEB_SERVICE_URL).Then(res =>
            {
                PlayerPrefs.SetString("GAME_PLAYER_COUNTRY", res.countryCode);
            }).Catch(err =>
            {
                // On failure the sentinel is written back, so the next launch asks the web service
                // again.
                PlayerPrefs.SetString("GAME_PLAYER_COUNTRY", "THERES_NOTHING_HERE");
            });
        }
    }

    // Use this for initialization
    void Start()
    {
        if (acceptedPrivacyPolicy)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Called from the continue button. Acceptance is saved before Initialize so later launches
    /// start loading straight from Start; with the toggle off only a localized hint is shown.
    /// </summary>
    public void buttonContinuePrivacyPolicy()
    {
        if (accept.isOn)
        {
            PlayerPrefs.SetString(PRIVACY_POLICY, "Accepted");
            privacyPolicy.SetActive(false);
            Initialize();
        }
        else
        {
            utils.setLanguageToTextsByGivenName(new Text[] { infoText },
                new string[] { "TextPrivacyPolicyInfoAcceptTerms" });
        }
    }

    public void onToggleSelected()
    {
        // Clears the hint left by buttonContinuePrivacyPolicy once the toggle changes.
        infoText.text = string.Empty;
    }

    public void LoadUrl()
    {
        Application.OpenURL(privacyPolicyURL);
    }

    private void Initialize()
    {
        foreach (GameObject loadingImage in loadingImages)
        {
            loadingImage.SetActive(true);
        }
        utils.setLanguageToTextsByGivenName(new Text[] { textTitleLoading },
               new string[] { "TextLoadingGettingContent" });

        // The database and root reference must exist before getServerInformation, which subscribes
        // to child nodes of dataRef.
        database = FirebaseDatabase.GetInstance(firebaseDatabaseUrl);
        dataRef = database.RootReference;
        this.getServerInformation(PreLoad.GET_SERVER_INFO_CODE, this);
    }

    /// <summary>
    /// ValueChanged fires with the current data and again on every later change. Both handlers can
    /// therefore run many times, and each call here adds another pair of subscriptions, until
    /// OnDestroy removes them.
    /// </summary>
    public void getServerInformation(string code, IMethodsCallbacks callback)
    {
        // Stored so ValueHandled can answer whichever callback asked, tagged with the same code;
        // Initialize passes this object and GET_SERVER_INFO_CODE.
        this.currentCallback = callback;
        this.currentCode = code;
        dataRef.Child("app").ValueChanged += this.ValueHandled;
        dataRef.Child("messages").ValueChanged += this.MessagesValueHandled;
    }

    private void OnDestroy()
    {
        // dataRef stays null when Initialize never ran, for example when the policy was never
        // accepted, and then there is nothing to unsubscribe.
        if (dataRef != null)
        {
            dataRef.Child("app").ValueChanged -= this.ValueHandled;
            dataRef.Child("messages").ValueChanged -= this.MessagesValueHandled;
        }
    }

    private void MessagesValueHandled(object sender, ValueChangedEventArgs args)
    {
        if (args.DatabaseError != null)
        {
            Debug.Log("Error " + args.DatabaseError.Message);
            return;
        }
        DataSnapshot dataSnapshot = args.Snapshot;

        string CurrentMessagesLanguage;
        // A saved LANGUAGE setting wins over the device language.
        if (PlayerPrefs.HasKey("LANGUAGE"))
        {
            CurrentMessagesLanguage = PlayerPrefs.GetString("LANGUAGE", utils.getDeviceLanguage());
        }
        else
        {
            CurrentMessagesLanguage = utils.getDeviceLanguage();
        }

        if (dataSnapshot != null && dataSnapshot.Exists && dataSnapshot.HasChildren)
        {
            List<string> ServerMessages = new List<string>();
            foreach (DataSnapshot Messages in dataSnapshot.Children)
            {
                // Each child of messages is one message keyed by language; a child without an
                // entry for the chosen language is skipped, so with language en a child holding
                // only es adds nothing.
                if (Messages.HasChild(CurrentMessagesLanguage))
                {
                    ServerMessages.Add(Messages.Child(CurrentMessagesLanguage).GetValue(true).ToString());
                }
            }

            // Holder changes only when the node has children, so an empty or missing node leaves
            // the previous messages in place; ScrollingText reads these values in its Start.
            Holder.CurrentMessagesLanguage = CurrentMessagesLanguage;
            Holder.ServerMessages = ServerMessages;
        }
    }

    private void ValueHandled(object sender, ValueChangedEventArgs args)
    {
        // Once startup has completed, later edits to the app node can no longer reopen panels or
        // reload the scene.
        if (this.INICIADO)
        {
            return;
        }


        if (args.DatabaseError != null)
        {
            Debug.Log("Error " + args.DatabaseError.Message);
            return;
        }
        DataSnapshot dataSnapshot = args.Snapshot;
        bool status = false;
        bool enabled = false;
        string message = "NOT_FOUNDED";
        // A null snapshot skips parsing and reports status false, which appInfoResponse ignores.
        if (dataSnapshot != null)
        {
            // Each snapshot holds the whole node, so the lists are filled anew.
            newsList.Clear();
            this.badWords.Clear();
            if (dataSnapshot.HasChild("enabled"))
            {
                // A boolean value comes back boxed and its ToString gives True; when the entry is
                // missing, enabled stays false and the app is treated as disabled.
                enabled = dataSnapshot.Child("enabled").GetValue(true).ToString().Equals("True");
            }
            if (dataSnapshot.HasChild("message"))
            {
                message = dataSnapshot.Child("message").GetValue(true).ToString();
            }
            // Each of the three update fields is copied only when present, so a field deleted on
            // the server keeps its last value in updateInfo.
            if (dataSnapshot.HasChild("updates"))
            {
                if (dataSnapshot.Child("updates").HasChild("actualVersion"))
                {
                    if (updateInfo.ContainsKey("version"))
                    {
                        updateInfo["version"] = dataSnapshot.Child("updates").Child("actualVersion").GetValue(true).ToString();
                    }
                    else
                    {
                        updateInfo.Add("version", dataSnapshot.Child("updates").Child("actualVersion").GetValue(true).ToString());
                    }
                }

                if (dataSnapshot.Child("updates").HasChild("forceUpdate"))
                {
                    if (updateInfo.ContainsKey("forceUpdate"))
                    {
                        updateInfo["forceUpdate"] = dataSnapshot.Child("updates").Child("forceUpdate").GetValue(true).ToString();
                    }
                    else
                    {
                        updateInfo.Add("forceUpdate", dataSnapshot.Child("updates").Child("forceUpdate").GetValue(true).ToString());
                    }
                }

                if (dataSnapshot.Child("updates").HasChild("message"))
                {
                    if (updateInfo.ContainsKey("message"))
                    {
                        updateInfo["message"] = dataSnapshot.Child("updates").Child("message").GetValue(true).ToString();
                    }
                    else
                    {
                        updateInfo.Add("message", dataSnapshot.Child("updates").Child("message").GetValue(true).ToString());
                    }
                }
            }

            if (dataSnapshot.HasChild("news"))
            {
                foreach (DataSnapshot NewsSnap in dataSnapshot.Child("news").Children)
                {
                    // Only entries whose enabled value reads True become News. Each such entry
                    // must hold title, titleTextSize, coverImageUrl, coverImageFitType and
                    // contentUrl; the three colour values are optional and default to an empty
                    // string.
                    if (NewsSnap.Child("enabled").GetValue(true).ToString().Equals("True"))
                    {
                        newsList.Add(new News(NewsSnap.Child("title").GetValue(true).ToString(),
                            NewsSnap.Child("titleTextSize").GetValue(true).ToString(),
                            NewsSnap.Child("coverImageUrl").GetValue(true).ToString(),
                            NewsSnap.Child("coverImageFitType").GetValue(true).ToString(),
                            NewsSnap.Child("contentUrl").GetValue(true).ToString(),
                            NewsSnap.HasChild("colorTextRGB") ? NewsSnap.Child("colorTextRGB").GetValue(true).ToString() : string.Empty,
                            NewsSnap.HasChild("colorPrimaryRGB") ? NewsSnap.Child("colorPrimaryRGB").GetValue(true).ToString() : string.Empty,
                            NewsSnap.HasChild("colorSecondaryRGB") ? NewsSnap.Child("colorSecondaryRGB").GetValue(true).ToString() : string.Empty));
                    }
                }
            }
            if (dataSnapshot.HasChild("other"))
            {
                if (dataSnapshot.Child("other").HasChild("badWords"))
                {
                    foreach (DataSnapshot BadWordSnap in dataSnapshot.Child("other").Child("badWords").Children)
                    {
                        // Only the keys under badWords are kept; their values are never read.
                        this.badWords.Add(BadWordSnap.Key);
                    }
                }
            }
            status = true;
        }
        Debug.Log("Recibido " + updateInfo);
        // The callback runs even when status is false, leaving the receiver to decide what a
        // failed parse means.
        this.currentCallback.appInfoResponse(status, currentCode, enabled, message, updateInfo);
    }

    public void appInfoResponse(bool status, string code, bool enabled, string message, Dictionary<string, string> update)
    {
        // A response with another code, or from a failed parse, is ignored and the loading screen
        // stays as it is.
        if (status && code == PreLoad.GET_SERVER_INFO_CODE)
        {
            if (enabled)
            {
                Debug.Log("Current App Enabled ");
                this.panelOptions.SetActive(false);
            }
            else
            {
                // For a disabled app the option buttons are hidden and the server message or a
                // localized default is shown. The method returns before INICIADO is set, so a
                // later snapshot with enabled True can still continue startup.
                foreach (GameObject button in buttons)
                {
                    button.SetActive(false);
                }
                if (message != string.Empty)
                {
                    Debug.Log("Server Message: " + message);
                    this.textOptionContainerTitle.text = message;
                }
                else
                {
                    Debug.Log("No message from Server");
                    utils.setLanguageToTextsByGivenName(new Text[] { textOptionContainerTitle },
                                new string[] { "TextOptionContainerDisabledGame" });
                }
                foreach (GameObject loadingImage in loadingImages)
                {
                    loadingImage.SetActive(false);
                }
                this.panelOptions.SetActive(true);
                Debug.Log("Current App Disabled ");
                return;
            }

            if (update != null)
            {
                if (update.ContainsKey("message"))
                {
                    // An empty server value clears the stored message, and likewise the version,
                    // rather than keeping an old one.
                    if (!update["message"].Equals(string.Empty))
                    {
                        Debug.Log("Update Message: " + update["message"]);
                        updateMessage = update["message"];
                    }
                    else
                    {
                        updateMessage = string.Empty;
                        Debug.Log("No Update Message!");
                    }
                }

                if (update.ContainsKey("version"))
                {
                    if (!update["version"].Equals(string.Empty))
                    {
                        updateVersion = update["version"];
                        Debug.Log("Current Available Version: " + update["version"]);
                    }
                    else
                    {
                        updateVersion = string.Empty;
                        Debug.Log("Cant get the current version, RETRY");
                    }
                }

                if (update.ContainsKey("forceUpdate"))
                {
                    // Cases with forceUpdate true on entry: server False clears it and the game
                    // goes on; server True with a version that differs from Application.version
                    // keeps it and shows the update panel; server True with a matching version
                    // clears it. With no forceUpdate entry the flag keeps its value.
                    if (!forceUpdate && update["forceUpdate"].Equals("True") && !updateVersion.Equals(Application.version))
                    {
                        Debug.Log("Force to download the latest version of the app");
                        if (!forceUpdate)
                        {
                            forceUpdate = true;
                        }
                    }
                    else if ((forceUpdate && !update["forceUpdate"].Equals("True")) ||
                        (forceUpdate && updateVersion.Equals(Application.version)))
                    {
                        Debug.Log("You can use this version without problems!");
                        forceUpdate = false;
                    }
                }

                if (forceUpdate)
                {
                    this.textOptionContainerTitle.text = updateMessage;
                    foreach (GameObject button in buttons)
                    {
                        button.SetActive(true);
                    }

                    // buttons[0] needs a TextOptionsYes child and buttons[1] a TextOptionsNo
                    // child; they become download and cancel and are wired to OpenPlayStore and
                    // CloseApplication.
                    utils.setLanguageToTextsByGivenName(new Text[] {
                    this.buttons[0].transform.Find("TextOptionsYes").gameObject.GetComponent<Text>(),
                    this.buttons[1].transform.Find("TextOptionsNo").gameObject.GetComponent<Text>()},
                                new string[] { "TextUpdateDownload", "TextUpdateCancel" });

                    this.buttons[0].GetComponent<Button>().onClick.AddListener(() => { OpenPlayStore(); });
                    this.buttons[1].GetComponent<Button>().onClick.AddListener(() => { CloseApplication(); });
                    this.panelOptions.SetActive(true);
                }
            }
            foreach (GameObject loadingImage in loadingImages)
            {
                loadingImage.SetActive(false);
            }
            // Holder receives a reference to this same list, holding the words parsed from this
            // snapshot.
            Holder.BadWords = this.badWords;
            Debug.Log("Application Version : " + Application.version);
            // Set before the forceUpdate check, so while the update panel is up no further app
            // snapshot is processed.
            this.INICIADO = true;
            if (forceUpdate)
            {
                return;
            }

            if (newsList.Count > 0)
            {
                utils.setLanguageToTextsByGivenName(new Text[] {
                    this.textTitleLoading},
                                new string[] { "TextLoadingNewNews" });
                this.ShowNews();
            }
            else
            {
                this.StartGame();
            }
        }
    }

    public void onMethodCallback(bool status, string message, string code)
    {
    }

    private void StartGame()
    {
        utils.setLanguageToTextsByGivenName(new Text[] { textTitleLoading },
               new string[] { "TextLoadingLoadingGame" });
        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// Each enabled news item gets its own panel under ui, created active with the animator show
    /// flag false and its LoadImage inactive and pointing back to this object. The index suffix
    /// keeps the names distinct.
    /// </summary>
    private void ShowNews()
    {
        for (int i = 0; i < newsList.Count; i++)
        {
            GameObject currentNews = GameObject.Instantiate(panelNewsPrefab, this.ui);
            currentNews.name += "_" + i;
            currentNews.SetActive(true);

            Animator animator = currentNews.GetComponent<Animator>();
            animator.SetBool("show", false);

            LoadImage loadImage = currentNews.GetComponent<LoadImage>();
            loadImage.setContent(newsList[i]);
            loadImage.preload = this;
            loadImage.isActive = false;

            this.newsGameObjectList.Add(currentNews);
        }
        // Only the first panel is moved to the front and shown; the rest wait for showNextNews. An
        // empty list starts the game directly.
        if (this.newsGameObjectList != null && this.newsGameObjectList.Count > 0)
        {
            newsGameObjectList[0].transform.SetAsLastSibling();
            LoadImage loadImage = newsGameObjectList[0].GetComponent<LoadImage>();
            loadImage.isActive = true;
            loadImage.showThisNews();
        }
        else
        {
            this.StartGame();
        }
    }

    public void showNextNews()
    {
        // The index is advanced before the search, so with three panels the calls show indexes 1
        // and 2, and the third call finds no match and starts the game.
        currentNews++;
        for (int i = 0; i < newsGameObjectList.Count; i++)
        {
            if (currentNews == i)
            {
                // SetAsLastSibling draws this panel above the earlier ones under the same parent.
                newsGameObjectList[i].transform.SetAsLastSibling();
                LoadImage loadImage = newsGameObjectList[i].GetComponent<LoadImage>();
                loadImage.isActive = true;
                loadImage.showThisNews();
                return;
            }
        }
        this.StartGame();
    }

    public void OpenPlayStore()
    {
        Debug.LogError(Application.companyName + " " + Application.productName);
        Application.OpenURL("market://details?id=com." + Application.companyName.ToLower() + "." + Application.productName.ToLower());
    }

    public void CloseApplication()
    {
        Application.Quit();
    }
}
