// Stand-in for TextMeshPro's TMP_Text and TextMeshProUGUI: the text as a string. SetText fills
// {0}, {1} and {2} with its numbers, and {n:d} with d decimals, as TextMeshPro does.
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text = string.Empty;

        public void SetText(string sourceText) => this.text = sourceText;

        public void SetText(string sourceText, float arg0, float arg1 = 0f, float arg2 = 0f)
        {
            var args = new[] { arg0, arg1, arg2 };
            this.text = Regex.Replace(sourceText, @"\{([0-2])(?::(\d))?\}", m =>
            {
                var value = args[m.Groups[1].Value[0] - '0'];
                return m.Groups[2].Success ? value.ToString("F" + m.Groups[2].Value, CultureInfo.InvariantCulture) : value.ToString(CultureInfo.InvariantCulture);
            });
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
