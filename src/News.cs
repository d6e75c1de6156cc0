/// One news entry from the server's "app/news" node; colours are "r,g,b" (0-255) or empty.
public class News
{
    public string title;
    /// <summary>
    /// Text rather than a number, because LoadImage parses it with int.Parse when the panel is
    /// filled.
    /// </summary>
    public string titleTextSize;
    public string coverImageUrl;
    /// <summary>
    /// Must be an AspectRatioFitter.AspectMode name, since LoadImage reads it with Enum.Parse.
    /// </summary>
    public string coverImageFitType;
    public string contentUrl;
    /// <summary>
    /// An empty string keeps the panel's current colour; any other value goes through LoadImage's
    /// r,g,b parser.
    /// </summary>
    public string colorTextRGB;
    public string colorPrimaryRGB;
    public string colorSecondaryRGB;

    public News(string title, string titleTextSize, string coverImageUrl, string coverImageFitType, string contentUrl,
        string colorTextRGB, string colorPrimaryRGB, string colorSecondaryRGB)
    {
        this.title = title;
        this.titleTextSize = titleTextSize;
        this.coverImageUrl = coverImageUrl;
        this.coverImageFitType = coverImageFitType;
        this.contentUrl = contentUrl;
        this.colorTextRGB = colorTextRGB;
        this.colorPrimaryRGB = colorPrimaryRGB;
        this.colorSecondaryRGB = colorSecondaryRGB;
    }
}
