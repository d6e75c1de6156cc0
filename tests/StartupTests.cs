/*
 * Launches the game fresh and checks the startup flow: privacy consent, server app data that can
 * block Main or ask for an update, the country look-up, news panels, the message ticker and the
 * choice of language. Web stands in for the network. A module initializer points HttpClient's
 * default proxy at a loopback TCP server, whose thread records each requested URL in Asked and
 * answers with Reply's body, or with 503 when Reply gives null. Tests that need replies set Reply
 * and restore the default in finally, because Web is static and shared. Prefs makes a temporary
 * PlayerPrefs file, so a test can launch twice with the same saved state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using Xunit;

// The process's HTTP proxy, set before any request: a server on 127.0.0.1 that gets the absolute URIs the game asks.
static class Web
{
    /// <summary>
    /// Maps a requested absolute URL to a response body. The default gives null for every URL, so
    /// each request gets a 503.
    /// </summary>
    public static Func<string, string> Reply = url => null;
    /// <summary>
    /// Every URL requested so far, in order. It is filled on the server thread under a lock.
    /// </summary>
    public static List<string> Asked = new List<string>();
    /// <summary>
    /// Port 0 lets the system pick a free port. LocalEndpoint then holds the real one, and the
    /// proxy address is built from it.
    /// </summary>
    static TcpListener server = new TcpListener(IPAddress.Loopback, 0);

    /// <summary>
    /// Runs once when the test assembly loads, before any test, so the proxy is in place before the
    /// game sends its first request.
    /// </summary>
    [ModuleInitializer]
    internal static void Open()
    {
        server.Start();
        HttpClient.DefaultProxy = new WebProxy("http://" + server.LocalEndpoint);
        // A background thread, so the endless accept loop does not keep the test process alive.
        new Thread(() =>
        {
            while (true)
            {
                // Serves one request per connection. It reads the request line, skips the headers
                // up to the blank line, replies, and the using block closes the socket.
                using (TcpClient client = server.AcceptTcpClient())
                {
                    StreamReader reader = new StreamReader(client.GetStream());
                    string url = reader.ReadLine().Split(' ')[1];
                    while (reader.ReadLine() != "") { }
                    lock (Asked) Asked.Add(url);
                    string body = Reply(url);
                    string head = body == null ? "503 Service Unavailable" : "200 OK";
                    body = body ?? "";
                    // Content-Length counts UTF-8 bytes, not characters, so non-ASCII bodies are
                    // framed correctly. Connection: close tells the client not to reuse the
                    // socket.
                    byte[] answer = Encoding.UTF8.GetBytes($"HTTP/1.1 {head}\r\nContent-Length: {Encoding.UTF8.GetByteCount(body)}\r\nConnection: close\r\n\r\n{body}");
                    client.GetStream().Write(answer, 0, answer.Length);
                }
            }
        }) { IsBackground = true }.Start();
    }

    /// <summary>A PlayerPrefs file holding the given JSON members.</summary>
    public static string Prefs(string members = "")
    {
        string file = Path.GetTempFileName();
        // Prefs() gives "{}", and Prefs(Accepted) gives a file whose only member is the consent
        // entry.
        File.WriteAllText(file, "{" + members + "}");
        return file;
    }
}

public class StartupTests
{
    /// <summary>
    /// A prefs member that marks consent as given. Launching with it goes straight on to loading
    /// Main.
    /// </summary>
    const string Accepted = "\"SHOW_PRIVACY_POLICY\":\"Accepted\"";

    [Fact]
    public void ConsentIsAskedOnceAndOnlyTheToggleLetsLoadingGoOn()
    {
        string prefs = Web.Prefs();
        Game.Start(null, prefs);
        Assert.NotNull(GameObject.Find("PanelPrivacyPolicy"));
        // With empty prefs the consent panel shows, and the loading image stays hidden until
        // consent is given.
        Assert.Null(GameObject.Find("LoadingImage"));
        Assert.Equal("Accept the privacy policy to continue", Game.TextOf("TextTitleLoading"));
        // Go to site opens the policy URL. Continue without the toggle only shows a warning and
        // does not load Main.
        Game.Do("tap ButtonGoToSite", "tap ButtonContinue", "wait 0.5");
        Assert.Equal(new[] { "https://example.com/privacy" }, EngineHost.OpenedUrls);
        Assert.Equal("You must accept the terms to continue", Game.TextOf("TextPrivacyPolicyInfo"));
        Assert.Null(GameObject.Find("ButtonPlay"));
        Game.Do("tap ToggleAccept");
        Assert.Equal("", Game.TextOf("TextPrivacyPolicyInfo"));
        Game.Do("tap ButtonContinue", "wait 0.5");
        Assert.NotNull(GameObject.Find("ButtonPlay"));

        // The relaunch with the same prefs shows no panel, so the acceptance was saved.
        Game.Start(null, prefs);
        Assert.Null(GameObject.Find("PanelPrivacyPolicy"));
        Game.Do("wait 0.5");
        Assert.NotNull(GameObject.Find("ButtonPlay"));
    }

    [Fact]
    public void ServerAppDataLoadsMainOrStopsAtTheDisabledOrUpdatePanel()
    {
        Game.ToMain();
        Assert.NotNull(GameObject.Find("ButtonPlay"));
        Assert.Equal(new[] { "idiot", "stupid" }, Holder.BadWords);
        // A forced update naming version 1.0 still lets Main load, while the one naming 2.0 below
        // stops at the update panel.
        Game.ToMain("""{"app":{"enabled":true,"updates":{"actualVersion":"1.0","forceUpdate":true,"message":"New"}}}""");
        Assert.NotNull(GameObject.Find("ButtonPlay"));

        Game.ToMain("""{"app":{"enabled":false,"message":"Closed for repairs"}}""");
        AssertOptions("Closed for repairs", false);
        // An empty message falls back to the default text.
        Game.ToMain("""{"app":{"enabled":false,"message":""}}""");
        AssertOptions("The game is not available right now. Please try again later.", false);

        Game.ToMain("""{"app":{"enabled":true,"updates":{"actualVersion":"2.0","forceUpdate":true,"message":"Get 2.0"}}}""");
        AssertOptions("Get 2.0", true);
        Assert.Equal("Download", Game.TextOf("TextOptionsYes"));
        Assert.Equal("Cancel", Game.TextOf("TextOptionsNo"));
        // Download opens the store page without quitting. Cancel then asks the engine to quit.
        Game.Do("tap ButtonOptionsYes");
        Assert.Equal(new[] { "market://details?id=com.defaultcompany.game" }, EngineHost.OpenedUrls);
        Assert.False(EngineHost.QuitRequested);
        Game.Do("tap ButtonOptionsNo");
        Assert.True(EngineHost.QuitRequested);
    }

    /// <summary>
    /// Waits for loading, then checks that neither Main's play button nor the loading image is
    /// active, checks the panel title, and checks that both option buttons are present together or
    /// absent together.
    /// </summary>
    static void AssertOptions(string title, bool buttons)
    {
        Game.Do("wait 0.5");
        Assert.Null(GameObject.Find("ButtonPlay"));
        Assert.Null(GameObject.Find("LoadingImage"));
        Assert.Equal(title, Game.TextOf("TextOptionContainerTitle"));
        Assert.Equal(buttons, GameObject.Find("ButtonOptionsYes") != null);
        Assert.Equal(buttons, GameObject.Find("ButtonOptionsNo") != null);
    }

    [Fact]
    public void UnknownCountryIsLookedUpAndCachedAndAFailedLookUpLeavesTheSentinel()
    {
        string prefs = Web.Prefs();
        // Only the country service gets an answer; every other URL gets a 503.
        Web.Reply = url => url == "http://ip-api.com/json" ? "{\"countryCode\":\"MX\"}" : null;
        try
        {
            Game.Start(null, prefs);
            Settle();
            Assert.Contains("http://ip-api.com/json", Web.Asked);
            Assert.Equal("MX", PlayerPrefs.GetString("GAME_PLAYER_COUNTRY"));
            int asked = Web.Asked.Count;
            // The second launch with the same prefs makes no new request, because the country is
            // already saved.
            Game.Start(null, prefs);
            Game.Do("wait 1");
            Assert.Equal(asked, Web.Asked.Count);
        }
        finally
        {
            // Restored even when an assert fails, so later tests meet a network that always fails.
            Web.Reply = url => null;
        }
        Game.Start();
        Settle();
        // Without saved prefs the look-up gets a 503, and the pref is set to this sentinel value.
        Assert.Equal("THERES_NOTHING_HERE", PlayerPrefs.GetString("GAME_PLAYER_COUNTRY"));
    }

    /// <summary>
    /// The reply arrives on the server thread in real time, so game frames alone are not enough.
    /// This runs up to 500 frames with 10 ms sleeps, about 5 s at most, and stops as soon as the
    /// pref exists.
    /// </summary>
    static void Settle()
    {
        for (int i = 0; i < 500 && !PlayerPrefs.HasKey("GAME_PLAYER_COUNTRY"); i++)
        {
            EngineHost.Frame();
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void EnabledNewsGetAPanelEachShownInTurnAndThenMainLoads()
    {
        string Entry(string title, int n) => $$"""{"enabled":true,"title":"{{title}}","titleTextSize":"40","coverImageUrl":"http://news.test/{{n}}.png","coverImageFitType":"FitInParent","contentUrl":"https://example.com/{{n}}","colorTextRGB":"255,0,0"}""";
        Game.ToMain("""{"app":{"enabled":true,"updates":{"forceUpdate":false},"news":{"n1":""" + Entry("First", 1) + ""","n2":{"enabled":false,"title":"Hidden"},"n3":""" + Entry("Third", 3) + "}}}");
        LoadImage[] panels = UnityEngine.Object.FindObjectsOfType<LoadImage>();
        // The disabled n2 gets no panel. The size text "40" becomes font size 40, and "255,0,0"
        // becomes Color.red.
        Assert.Equal(new[] { "First", "Third" }, panels.Select(p => p.textTitle.text));
        Assert.Equal(40, panels[0].textTitle.fontSize);
        Assert.Equal(Color.red, panels[1].textTitle.color);
        Assert.Equal(UnityEngine.UI.AspectRatioFitter.AspectMode.FitInParent, panels[1].coverFitter.aspectMode);
        Assert.Equal("News!", Game.TextOf("TextTitleLoading"));
        // Only the first panel counts as shown: it is active and its Animator's show flag is set.
        Assert.True(Shown(panels[0]));
        Assert.False(Shown(panels[1]));

        // Read opens the shown entry's content URL. Next hides that panel and shows the following
        // one, and Main is still not loaded.
        Game.Do("tap ButtonRead", "tap ButtonNext");
        Assert.Equal(new[] { "https://example.com/1" }, EngineHost.OpenedUrls);
        Assert.False(panels[0].gameObject.activeSelf);
        Assert.True(Shown(panels[1]));
        Assert.Null(GameObject.Find("ButtonPlay"));
        // Next on the last panel goes on to Main.
        Game.Do("tap ButtonNext", "wait 0.1");
        Assert.NotNull(GameObject.Find("ButtonPlay"));
    }

    /// <summary>
    /// The Animator stub reports a bool as true only while its name is in its set of true
    /// parameters.
    /// </summary>
    static bool Shown(LoadImage panel) => panel.isActive && panel.GetComponent<Animator>().GetBool("show");

    [Fact]
    public void TickerScrollsThePlayersLanguageMessagesInTurnAndBlanksOnAnotherLanguage()
    {
        Game.ToMain();
        Assert.Equal("English", Holder.CurrentMessagesLanguage);
        Assert.Equal(new[] { "Welcome to the border!", "Hold the barricades" }, Holder.ServerMessages);
        Assert.Equal("Welcome to the border!", Game.TextOf("TextTicker"));
        // Each 2.5 s the ticker moves to the next message and wraps from the last back to the
        // first.
        Game.Do("wait 2.5");
        Assert.Equal("Hold the barricades", Game.TextOf("TextTicker"));
        Game.Do("wait 2.5");
        Assert.Equal("Welcome to the border!", Game.TextOf("TextTicker"));
        // Messages were loaded for English, so after a switch to Deutsch the next change leaves
        // the ticker blank.
        GameManager.instance.currentLanguage = "Deutsch";
        Game.Do("wait 2.5");
        Assert.Equal("", Game.TextOf("TextTicker"));
    }

    [Fact]
    public void TextsFollowTheDeviceLanguageOrTheLanguagePref()
    {
        Game.Start();
        // The device language is changed after launch, and the warning still comes out in Spanish,
        // so the text is picked when the warning is shown.
        Application.systemLanguage = SystemLanguage.Spanish;
        Game.Do("tap ButtonContinue");
        Assert.Equal("Debes aceptar los términos para continuar", Game.TextOf("TextPrivacyPolicyInfo"));
        Game.Do("tap ToggleAccept", "tap ButtonContinue", "wait 0.5");
        Assert.Equal("Jugar", Game.TextOf("TextPlay"));
        Assert.Equal(new[] { "¡Bienvenido a la frontera!", "Defiende las barricadas" }, Holder.ServerMessages);
        Assert.Equal("¡Bienvenido a la frontera!", Game.TextOf("TextTicker"));

        // A LANGUAGE pref of Deutsch picks German for the consent texts and for the default
        // disabled-app message.
        Game.Start("""{"app":{"enabled":false,"message":""}}""", Web.Prefs("\"LANGUAGE\":\"Deutsch\""));
        Assert.Equal("Datenschutzerklärung", Game.TextOf("TextPrivacyPolicyTitle"));
        Assert.Equal("Akzeptiere die Datenschutzerklärung, um fortzufahren", Game.TextOf("TextTitleLoading"));
        Game.Do("tap ToggleAccept", "tap ButtonContinue", "wait 0.5");
        Assert.Equal("Das Spiel ist gerade nicht verfügbar. Bitte versuche es später erneut.", Game.TextOf("TextOptionContainerTitle"));

        Game.Start(null, Web.Prefs(Accepted + ",\"LANGUAGE\":\"Deutsch\""));
        Game.Do("wait 0.5");
        Assert.Equal("Spielen", Game.TextOf("TextPlay"));
        Assert.Equal("Willkommen an der Grenze!", Game.TextOf("TextTicker"));
        GameManager.instance.setGameSettings(new GameSettings("Español", true, 0));
        // Changing the settings language and then calling changeLanguage rewords the menu already
        // on screen.
        GameObject.Find("Menu").GetComponent<LanguageChangeItems>().changeLanguage();
        Assert.Equal("Puntuaciones", Game.TextOf("TextHighscores"));
        TextMeshProUGUI pro = null;
        // Builds a new LanguageChangeItems holding a TextMeshProUGUI named TextPlay. pro is
        // assigned inside the lambda so it can be read after Build. "Jugar" shows the text is
        // chosen by object name in the current language, Español.
        EngineHost.Build(() => Scenes.Make("Extra", null).AddComponent<LanguageChangeItems>().allTextMesh =
            new[] { pro = Scenes.Make("TextPlay", null).AddComponent<TextMeshProUGUI>() });
        Assert.Equal("Jugar", pro.text);
    }
}
