// Stand-in for TextMeshPro's TextMeshProUGUI (TMPro): a TextMeshPro label on a UI canvas.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
