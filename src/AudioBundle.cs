using System;

/// A named group of clips; AudioManager builds one child object per bundle.
[Serializable]
public class AudioBundle
{
    public string bundleName;
    public Sound[] sounds;
    public Sound[] music;
}
