// Stand-in for TextMesh Pro's TMP_Text and TextMeshProUGUI: UI graphics that hold text, size and colour.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public string text = "";
        public float fontSize = 36f;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
