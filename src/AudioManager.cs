/*
 * Keeps one persistent manager that owns named bundles of sound and music entries and plays,
 * stops, pauses and resumes them by clip name. A bundle can play only after createBundleGroup has
 * built a child object for it, with one child per clip, each given a new AudioSource through
 * SetSource. PlayAudio and StopAudio find the bundle through getBundleIndex and then the entry by
 * clip name, searching sounds before music. The music flag is read from and written back to the
 * GameManager's settings, and the removal methods destroy bundle groups while sparing the group of
 * the first bundle in the array.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference set by the first instance to wake; any later duplicate destroys itself
    /// in Awake.
    /// </summary>
    public static AudioManager instance;

    /// <summary>
    /// Filled in the Inspector; index 0 has a special role, because the removal methods never
    /// destroy its group.
    /// </summary>
    [SerializeField]
    private AudioBundle[] audioBundles;

    /// <summary>
    /// When false, PlayAudio ignores music requests; setMusicEnabled changes it and saves it to the
    /// GameManager settings.
    /// </summary>
    public bool musicEnabled = true;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Keeps the manager, and with it the bundle child objects and their AudioSources,
            // alive across scene loads.
            DontDestroyOnLoad(this);
        }
        else
        {
            if (instance != this)
            {
                // A second manager, such as one placed in a later scene, removes its whole
                // GameObject so that only the first remains.
                Destroy(this.gameObject);
            }
        }
    }

    private void Start()
    {
        if (GameManager.instance != null)
        {
            musicEnabled = GameManager.instance.getGameSettings().musicEnabled;
        }
        else { Debug.LogWarning("AudioManager GameManager instance is Null"); }

        // The main menu group is built at start so its clips can play at once; the name must match
        // a bundleName in audioBundles, or only a warning is logged.
        createBundleGroup("MAIN_MENU", false);
    }

    public void setMusicEnabled(bool enable, string levelMusicName)
    {
        musicEnabled = enable;
        if (GameManager.instance != null)
        {
            // Builds a new settings object that keeps the current language and level and changes
            // only the music flag.
            GameManager.instance.setGameSettings(new GameSettings(GameManager.instance.getGameSettings().language, musicEnabled, GameManager.instance.currentLevel));
        }
        else { Debug.Log("AudioManager setMusicEnabled() GameManager instance is Null"); }

        if (!musicEnabled)
        {
            // Disabling pauses every music entry in every bundle, not only the current level's
            // track.
            for (int i = 0; i < audioBundles.Length; i++)
            {
                for (int ii = 0; ii < audioBundles[i].music.Length; ii++)
                {
                    audioBundles[i].music[ii].Pause();
                }
            }
        }
        else
        {
            for (int i = 0; i < audioBundles.Length; i++)
            {
                for (int ii = 0; ii < audioBundles[i].music.Length; ii++)
                {
                    // Enabling restarts only the first music entry whose clip is named
                    // levelMusicName; the null check skips entries that have no clip.
                    if (audioBundles[i].music[ii].clip != null && audioBundles[i].music[ii].clip.name == levelMusicName)
                    {
                        // Resumes from the paused position when the entry allows it; otherwise the
                        // clip starts again through Play.
                        if (audioBundles[i].music[ii].canResumeAudio())
                        {
                            audioBundles[i].music[ii].ResumeFromPause();
                        }
                        else
                        {
                            audioBundles[i].music[ii].Play();
                        }
                        return;
                    }
                }
            }
            // Reached only when no bundle has a music clip with that name, so nothing is played.
            Debug.Log("no music level");
        }
    }

    /// <summary>
    /// Destroys every bundle group under the manager except the first bundle's group and the group
    /// named bundleName.
    /// </summary>
    public void removeBundleGroup(string bundleName)
    {
        foreach (Transform child in transform)
        {
            if (audioBundles[0] != null && !child.name.Equals(audioBundles[0].bundleName) && !child.name.Equals(bundleName))
            {
                // Unity's Destroy takes effect at the end of the frame, so destroying children
                // inside this loop does not disturb the iteration.
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Works like removeBundleGroup but keeps no extra group, so only the first bundle's group
    /// remains.
    /// </summary>
    public void removeAllBundleGroups()
    {
        foreach (Transform child in transform)
        {
            if (audioBundles[0] != null && !child.name.Equals(audioBundles[0].bundleName))
            {
                Debug.Log("borrado: " + child.gameObject.name);
                Destroy(child.gameObject);
            }
        }
    }

    public void createBundleGroup(string bundleName, bool add)
    {
        int index = getBundleIndex(bundleName);
        if (!hasBundle(bundleName) || index.Equals(-1))
        {
            Debug.LogWarning("AudioManager CreateBundleGroup() Bundle " + bundleName + " Not Created!");
            return;
        }

        // GameObject.Find searches the whole scene for an active object with this name, so any
        // active object with the bundle's name, even one outside this manager, keeps the group
        // from being built.
        if (getExistentAudioGameObject(bundleName) == null)
        {
            GameObject bundleGameObject = new GameObject(audioBundles[index].bundleName);
            bundleGameObject.transform.SetParent(transform);

            if (audioBundles[index].sounds != null)
            {
                for (int i = 0; i < audioBundles[index].sounds.Length; i++)
                {
                    // Each child is named after its clip so that PlayAudio can find it through
                    // transform.Find(bundleName) and then Find(clipName).
                    GameObject _go = new GameObject(audioBundles[index].sounds[i].clip.name);
                    _go.transform.SetParent(bundleGameObject.transform);
                    // The new AudioSource is handed to the entry, which plays through it from then
                    // on.
                    audioBundles[index].sounds[i].SetSource(_go.AddComponent<AudioSource>());
                }
            }

            if (audioBundles[index].music != null)
            {
                for (int i = 0; i < audioBundles[index].music.Length; i++)
                {
                    GameObject _go = new GameObject(audioBundles[index].music[i].clip.name);
                    _go.transform.SetParent(bundleGameObject.transform);
                    audioBundles[index].music[i].SetSource(_go.AddComponent<AudioSource>());
                }
            }
        }
        else { Debug.Log("Bundle already exist in scene: " + bundleName); }
    }

    GameObject getExistentAudioGameObject(string audioGameObjectName)
    {
        return GameObject.Find(audioGameObjectName);
    }

    private bool hasBundle(string name)
    {
        if (audioBundles != null && !name.Equals(string.Empty))
        {
            foreach (AudioBundle sb in audioBundles)
            {
                if (sb.bundleName.Equals(name))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first bundle whose name matches, or -1 for a missing array, an empty name or no
    /// match; entries with a null name are skipped.
    /// </summary>
    private int getBundleIndex(string name)
    {
        if (audioBundles != null && !name.Equals(string.Empty))
        {
            for (int i = 0; i < audioBundles.Length; i++)
            {
                if (audioBundles[i].bundleName != null && audioBundles[i].bundleName.Equals(name))
                {
                    return i;
                }
            }
        }
        return -1;
    }

    public void PlayAudio(string bundleName, string name, bool isMusic)
    {
        int indexBundle = getBundleIndex(bundleName);
        // isMusic is used only for this gate; the lookup below searches sounds first and then
        // music by clip name, whatever its value.
        if ((!musicEnabled && isMusic) || !hasBundle(bundleName) || indexBundle.Equals(-1))
        {
            return;
        }

        for (int i = 0; i < audioBundles[indexBundle].sounds.Length; i++)
        {
            if (audioBundles[indexBundle].sounds[i].clip.name == name)
            {
                GameObject audioGameObject = null;
                try
                {
                    // Throws when the bundle group or the clip child was never built by
                    // createBundleGroup or has since been removed; the catch turns this into a
                    // warning, and nothing plays.
                    audioGameObject = transform.Find(bundleName).transform.Find(name).gameObject;
                }
                catch (System.Exception)
                {
                    Debug.LogWarning("AudioManager PlayAudio() Error: Audio " + name + " gameObject doesnt exist");
                }
                if (audioGameObject != null)
                {
                    // Sound effects play on every call, even when they are already playing.
                    audioBundles[indexBundle].sounds[i].Play();
                }
                return;
            }
        }

        for (int i = 0; i < audioBundles[indexBundle].music.Length; i++)
        {
            if (audioBundles[indexBundle].music[i].clip.name == name)
            {
                GameObject audioGameObject = null;
                try
                {
                    audioGameObject = transform.Find(bundleName).transform.Find(name).gameObject;
                }
                catch (System.Exception)
                {
                    Debug.LogWarning("AudioManager PlayAudio() Error: Audio " + name + " gameObject doesnt exist");
                }
                // Music starts only when it is not already playing, so repeated calls do not
                // restart the track.
                if (audioGameObject != null && !audioBundles[indexBundle].music[i].isPlaying())
                {
                    audioBundles[indexBundle].music[i].Play();
                }
                return;
            }
        }

        Debug.Log("AudioManager PlayAudio() Audio: " + name + " not found in list: ");
    }

    /// <summary>
    /// Unlike PlayAudio, this does not check that the group objects exist and ignores musicEnabled;
    /// it stops the first sound entry, or else the first music entry, whose clip has this name.
    /// </summary>
    public void StopAudio(string bundleName, string name)
    {
        int indexBundle = getBundleIndex(bundleName);
        if (!hasBundle(bundleName) || indexBundle.Equals(-1))
        {
            return;
        }

        for (int i = 0; i < audioBundles[indexBundle].sounds.Length; i++)
        {
            if (audioBundles[indexBundle].sounds[i].clip.name == name)
            {
                audioBundles[indexBundle].sounds[i].Stop();
                Debug.Log("AudioManager StopAudio() Audio: " + name + " Stopped!");
                return;
            }
        }
        for (int i = 0; i < audioBundles[indexBundle].music.Length; i++)
        {
            if (audioBundles[indexBundle].music[i].clip.name == name)
            {
                audioBundles[indexBundle].music[i].Stop();
                Debug.Log("AudioManager StopAudio() Audio: " + name + " Stopped!");
                return;
            }
        }

        Debug.Log("AudioManager StopAudio() Audio: " + name + " not found in list: ");
    }
}
