/*
 * Saves one HighScoresModel as JSON under a new push key at scoreboard/<country>/<local
 * date>/<level bundle name>. The country is read from PlayerPrefs. The write is started but its
 * task is not awaited, and the path and JSON are logged.
 */
using System;
using Firebase.Database;
using UnityEngine;

/// Writes scores to the board that highscoresManager reads: scoreboard/country/date/level.
public class FirebaseService
{
    private static string firebaseDatabaseUrl = "https://YOUR_FIREBASE_PROJECT_ID.firebaseio.com/";

    public void setScore(HighScoresModel model, string levelBundleName)
    {
        // The date is the device's local date as yyyy-MM-dd, so entries are grouped per calendar
        // day.
        string path = "scoreboard/" + PlayerPrefs.GetString("GAME_PLAYER_COUNTRY", "THERES_NOTHING_HERE") + "/"
            + DateTime.Now.ToString("yyyy-MM-dd") + "/" + levelBundleName;
        string json = JsonUtility.ToJson(model);
        FirebaseDatabase.GetInstance(firebaseDatabaseUrl).RootReference.Child(path).Push().SetRawJsonValueAsync(json);
        Debug.Log("FirebaseService setScore(): " + path + " " + json);
    }
}
