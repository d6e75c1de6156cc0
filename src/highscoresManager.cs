/*
 * Shows a daily highscore board per level from a Firebase Realtime Database. On enable it writes
 * the translated date, clears the board and builds one button per level from GameManager's
 * prefabs, skipping excluded ones. Clicking a button highlights it and shows the loading state.
 * getParameters then resolves the player's country from PlayerPrefs or an IP lookup, and
 * getHighScores subscribes to a query under scoreboard/country/date/level. HandleTopScoresChange
 * rebuilds the rows from each snapshot. currentLevelSelected and scoresQuery are the state these
 * steps share, and OnDisable drops the subscriptions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Firebase.Database;
using Proyecto26;

public class highscoresManager : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake sets this; later instances leave it unchanged but still open
    /// their own database reference.
    /// </summary>
    public static highscoresManager Instance;

    FirebaseDatabase database;
    DatabaseReference dataRef;
    /// <summary>
    /// The one query subscribed by getHighScores; each call unsubscribes the previous query and
    /// replaces it.
    /// </summary>
    Query scoresQuery;

    public string date;

    public GameObject LoadingContainer;
    public GameObject EmptyContainer;

    public GameObject scrolllistContentHighscore;
    public GameObject buttonFirstPlace;
    public GameObject buttonSecondPlace;
    public GameObject buttonThirdPlace;
    public GameObject buttonXPlace;

    public GameObject scrolllistContentLevels;
    public GameObject buttonLevel;
    public TextMeshProUGUI TextHighscoreCurrentDate;

    /// <summary>
    /// Compared by reference against GameManager's level prefabs in getLevels; a match gets no
    /// button.
    /// </summary>
    public GameObject[] levelsExcluded;

    /// <summary>
    /// Rows from the latest snapshot, highest score first after the reversal in the handler.
    /// </summary>
    List<HighScoresModel> highscoreList = new List<HighScoresModel>();

    /// <summary>
    /// Maximum number of rows fetched, passed to LimitToLast.
    /// </summary>
    public int highscorelistLimitTo = 10;

    public Color selectedHighlightColor;
    public Color selectedTextColor;

    /// <summary>
    /// Bundle name of the level clicked last; the handler drops snapshots whose key differs.
    /// </summary>
    string currentLevelSelected;

    static string firebaseDatabaseUrl = "https://YOUR_FIREBASE_PROJECT_ID.firebaseio.com/";

    /// <summary>
    /// Queried by getParameters when no country is stored; its countryCode field becomes the
    /// country path segment.
    /// </summary>
    static string COUNTRY_WEB_SERVICE_URL = "http://ip-api.com/json";

    UtilsCustom utils = new UtilsCustom();

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        // Every instance opens the database and takes the root reference, whether or not it became
        // Instance.
        database = FirebaseDatabase.GetInstance(firebaseDatabaseUrl);
        dataRef = database.RootReference;
    }

    void OnEnable()
    {
        setTextDate();
        // Starts in the empty state with no rows, so nothing is listed until a level button is
        // clicked.
        LoadingContainer.SetActive(false);
        EmptyContainer.SetActive(true);
        foreach (Transform child in scrolllistContentHighscore.transform)
        {
            Destroy(child.gameObject);
        }

        getLevels();
    }

    private void setTextDate()
    {
        DateTime now = DateTime.Now;
        string dayText = "Lunes";
        string monthText = "Enero";
        string[] dateParams = new string[2];

        // DayOfWeek numbers Sunday as 0, which is why Sunday is case 0.
        switch(((int)now.DayOfWeek))
        {
            case  1 :
            dateParams[0] = "DayMonday";
            break;
            case  2 :
             dateParams[0] = "DayThuesday";
            break;
            case  3 :
            dateParams[0] = "DayWednesday";
            break;
            case  4 :
             dateParams[0] = "DayThursday";
            break;
            case  5 :
             dateParams[0] = "DayFriday";
            break;
            case  6 :
             dateParams[0] = "DaySaturday";
            break;
            case  0 :
             dateParams[0] = "DaySunday";
            break;
        }

        switch(now.Month)
        {              
            case  1 :
              dateParams[1] = "MonthJanuary";
            break;
            
            case  2 :
             dateParams[1] = "MonthFebruary";
            break;
            
            case  3 :
             dateParams[1] = "MonthMarch";
            break;
             
            case  4 :
             dateParams[1] = "MonthApril";
            break;
            
            case  5 :
             dateParams[1] = "MonthMay";
            break;
            
            case  6 :
             dateParams[1] = "MonthJune";
            break;
            
            case  7 :
              dateParams[1] = "MonthJuly";
            break;
            
            case  8 :
             dateParams[1] = "MonthAugust";
            break;
            
            case  9 :
             dateParams[1] = "MonthSeptember";
            break;
            
            case  10 :
              dateParams[1] = "MonthOctober";
            break;
            
            case  11 :
             dateParams[1] = "MonthNovember";
            break;
            
            case  12 :
            dateParams[1] = "MonthDecember";
            break;
        }

        // The tags are translated in one call and the result is read by position, so index 0 must
        // stay the day and index 1 the month; the initial dayText and monthText values are always
        // overwritten here.
        string[] dateWordsTranslated = utils.getLanguageByTagName(dateParams);
        dayText = dateWordsTranslated[0];
        monthText = dateWordsTranslated[1];

        string finalText = dayText + ", " + now.Day + " " + monthText + " " + now.Year;

        TextHighscoreCurrentDate.text = finalText;
    }

    void OnDisable()
    {
        // Removing both subscriptions stops snapshots from rebuilding rows while the panel is
        // inactive.
        disconnectListener();
    }

    public void connectListener()
    {
        // Subscribes the shared handler to the whole root reference; disconnectListener removes it
        // again.
        dataRef.ValueChanged += HandleTopScoresChange;
    }

    public void disconnectListener()
    {
        // Called before each new query and on disable, so only the newest query stays subscribed
        // to the handler.
        dataRef.ValueChanged -= HandleTopScoresChange;
        if (scoresQuery != null)
        {
            scoresQuery.ValueChanged -= HandleTopScoresChange;
        }
    }

    /// <summary>
    /// Every query uses this handler. The snapshot key is the last path segment, the level name, so
    /// updates for any level other than the selected one are dropped; an error without a snapshot
    /// shows the empty state.
    /// </summary>
    void HandleTopScoresChange(object sender, ValueChangedEventArgs args)
    {
        Debug.LogError(args.Snapshot?.Key);

        if (args.Snapshot != null && currentLevelSelected != args.Snapshot.Key.ToString())
            return;

        // A database error on a snapshot that passed the key check shows the empty state without
        // rebuilding rows.
        if (args.DatabaseError != null) {
            Debug.LogError(args.DatabaseError.Message);
            LoadingContainer.SetActive(false);
            EmptyContainer.SetActive(true);
            return;
        }
    
        if (args == null || args.Snapshot == null) {
          print("args are Null!");
          LoadingContainer.SetActive(false);
          EmptyContainer.SetActive(true);
        }else if (!args.Snapshot.Exists) {
            print("Location doesnt Exist!");
          LoadingContainer.SetActive(false);
          EmptyContainer.SetActive(true);
        }   
        else {
            DataSnapshot currentHighscores = args.Snapshot;
            if(currentHighscores != null)
            {
              
                // Clearing first makes each snapshot fully replace the board instead of adding to
                // it.
                highscoreList.Clear();
                foreach (Transform child in scrolllistContentHighscore.transform)
                {
                    Destroy(child.gameObject);
                }

                // Children arrive in ascending score order from the OrderByChild query. Each child
                // must hold name and score, and score must parse as an int or int.Parse throws.
                foreach(DataSnapshot match in currentHighscores.Children)
                {
                     highscoreList.Add(new HighScoresModel(match.Child("name").GetValue(true).ToString(),int.Parse(match.Child("score").GetValue(true).ToString())));
                }

                // Puts the highest score first. For example, scores 40, 75, 90 become 90, 75, 40,
                // so rank 1 shows 90.
                highscoreList.Reverse();
                for(int a = 0; a < highscoreList.Count; a++)
                {
                    // The first three ranks use their own templates, and rank four and beyond
                    // share buttonXPlace.
                    GameObject rankTemplate = buttonFirstPlace;

                    if ( a == 0){
                        rankTemplate = buttonFirstPlace;
                    }else if ( a == 1){
                        rankTemplate = buttonSecondPlace;
                    }else if ( a == 2){
                        rankTemplate = buttonThirdPlace;
                    }else{
                        rankTemplate = buttonXPlace;
                    }

                    // The template itself is edited and then cloned, so each clone copies the
                    // values written just before it, and the template keeps the last row's text.
                    rankTemplate.transform.Find("TextPosition").GetComponent<TextMeshProUGUI>().text = (a+1).ToString();
                    rankTemplate.transform.Find("TextName").GetComponent<TextMeshProUGUI>().text = highscoreList[a].name;
                    rankTemplate.transform.Find("TextScore").GetComponent<TextMeshProUGUI>().text = highscoreList[a].score.ToString();
                    Instantiate(rankTemplate, scrolllistContentHighscore.transform);
                }
            }else{
                Debug.LogError("DATA NULA " + args.DatabaseError.Message);
                EmptyContainer.SetActive(true);
            }
            LoadingContainer.SetActive(false);
        }
    }

    public void getParameters(string levelName){
        DateTime now = DateTime.Now;
        // The date segment uses local time as yyyy-MM-dd, so the board changes at local midnight.
        string childDate = now.ToString("yyyy-MM-dd");

        string childCountryCode = PlayerPrefs.GetString("GAME_PLAYER_COUNTRY","THERES_NOTHING_HERE");

        // The sentinel means no country is stored yet. The lookup runs asynchronously: on success
        // it stores the code and queries again, replacing the query made just below with the
        // sentinel as country. On failure it stores the sentinel again, so the next click retries
        // the lookup.
        if(childCountryCode == "THERES_NOTHING_HERE"){
             RestClient.Get<IpInformation>(COUNTRY_WEB_SERVICE_URL).Then(res => {
                PlayerPrefs.SetString("GAME_PLAYER_COUNTRY", res.countryCode);
                  getHighScores(res.countryCode,childDate,levelName);
                 }).Catch(err => {
                PlayerPrefs.SetString("GAME_PLAYER_COUNTRY", "THERES_NOTHING_HERE");
             });
        }

        getHighScores(childCountryCode,childDate,levelName);
    }

    void getLevels(){
        if(GameManager.instance != null && GameManager.instance.levelsPrefabs != null)
        {
            GameObject[] levelsPrefabs = GameManager.instance.levelsPrefabs;

             foreach (Transform child in scrolllistContentLevels.transform)
                {
                    Destroy(child.gameObject);
                }

            // Set when the current prefab matches an excluded one, and reset in the else branch
            // after skipping, so every prefab's check starts false.
            bool checkExcludeLevel = false;

            for(int a = 0; a < levelsPrefabs.Length; a++)
            {
                if(levelsExcluded != null){
                    for(int b = 0; b < levelsExcluded.Length; b++)
                    {
                        if(levelsPrefabs[a].gameObject == levelsExcluded[b].gameObject)
                        {
                            checkExcludeLevel = true;
                        }
                    }
                }
                if(checkExcludeLevel == false){
                    GameObject levelButton = Instantiate(buttonLevel, scrolllistContentLevels.transform);
                    // The button template needs a child named Text with a legacy UI Text and a
                    // Button on its root.
                    Text buttonText = levelButton.transform.Find("Text").GetComponent<Text>();
                    Button buttonButton = levelButton.GetComponent<Button>();

                    // Any unrecognized language falls back to the English level name.
                    switch(GameManager.instance.currentLanguage)
                    {
                        case "Español" :
                            buttonText.text = levelsPrefabs[a].GetComponent<LevelConfiguration>().levelName.Español;
                        break;
                        
                        case "English" :
                            buttonText.text = levelsPrefabs[a].GetComponent<LevelConfiguration>().levelName.English;
                            break;

                        case "Deutsch" :
                            buttonText.text = levelsPrefabs[a].GetComponent<LevelConfiguration>().levelName.Deutsch;
                        break;
                        default:
                            buttonText.text = levelsPrefabs[a].GetComponent<LevelConfiguration>().levelName.English;
                        break;
                    }

                   // Captured per iteration, so each listener keeps its own bundle name. This is
                   // both the last path segment and the key the handler compares.
                   string levelName = levelsPrefabs[a].GetComponent<LevelConfiguration>().levelBundleName;

                    buttonButton.onClick.AddListener(() =>
                    {
                        highscoreList.Clear();
                        foreach (Transform child in scrolllistContentHighscore.transform)
                        {
                            Destroy(child.gameObject);
                        }
                        LoadingContainer.SetActive(true);
                        EmptyContainer.SetActive(false);

                        // Every level button gets the template's colors back before the clicked
                        // one is highlighted, so only one looks selected.
                        foreach (Transform child in scrolllistContentLevels.transform)
                        {                            
                            ColorBlock cb = child.GetComponent<Button>().colors;
                                        cb.normalColor = buttonLevel.GetComponent<Button>().colors.normalColor;
                                        cb.highlightedColor = buttonLevel.GetComponent<Button>().colors.highlightedColor;
                                        child.GetComponent<Button>().colors = cb;
                                        child.Find("Text").GetComponent<Text>().color = buttonLevel.transform.Find("Text").GetComponent<Text>().color;
                        }

                        ColorBlock cb2 = buttonButton.colors;
                                        cb2.normalColor = selectedHighlightColor;
                                        cb2.highlightedColor = selectedHighlightColor;
                                        buttonButton.colors = cb2;
                                        buttonText.color = selectedTextColor;

                        // Set before the query starts, so snapshots for the new level pass the
                        // handler's key check and late ones for the old level are dropped.
                        currentLevelSelected = levelName;
                        getParameters(levelName);
                    });
                }else{
                    checkExcludeLevel = false;
                }
            }
        }
    }

    void getHighScores(string countryCode,string date,string levelName){
        Debug.Log(countryCode + " - " + date + " - " + levelName);
            // The path is scoreboard/country/date/level. LimitToLast after ordering by score keeps
            // the highest highscorelistLimitTo entries, for example 10. Only the latest query is
            // listened to.
            disconnectListener();
            scoresQuery = dataRef.Child("scoreboard/" + countryCode +  "/" + date  + "/" + levelName)
                .OrderByChild("score").LimitToLast(highscorelistLimitTo);
            // Firebase reports the current value once on subscription and again after each change,
            // all through HandleTopScoresChange.
            scoresQuery.ValueChanged += HandleTopScoresChange;
    }
}
