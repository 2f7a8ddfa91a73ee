// Stand-in for TextMeshPro's UI text component (TMPro.TextMeshProUGUI), written from how the game's scripts use it.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text;
    }
}
