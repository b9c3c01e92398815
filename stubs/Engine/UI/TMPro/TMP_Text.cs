// Stand-in for TextMesh Pro's TMPro TMP_Text, TextMeshProUGUI and TextMeshPro (plain, for running the game's scripts outside the engine; nothing is drawn).
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        private static readonly Regex s_RichTextTag = new Regex("<[^<>]*>");

        private string m_Text = "";
        private float m_FontSize = 36f;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        public float fontSize
        {
            get => m_FontSize;
            set => m_FontSize = value;
        }

        /// <summary>An estimate, as no font is loaded: half the font size per visible character (rich-text tags
        /// are not counted), widest line.</summary>
        public float preferredWidth
        {
            get
            {
                int widest = 0;
                foreach (var line in s_RichTextTag.Replace(m_Text, "").Split('\n'))
                    if (line.Length > widest) widest = line.Length;
                return widest * m_FontSize * 0.5f;
            }
        }

        public void SetText(string sourceText) => text = sourceText;

        public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;

        public void SetText(string sourceText, float arg0) => text = Format(sourceText, arg0);

        /// <summary>The mesh is not built; the text is already current.</summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }

        /// <summary>TextMesh Pro's own format: "{i}" puts argument i, "{i:d}" puts it with d decimals; anything else
        /// is copied.</summary>
        private static string Format(string source, params float[] args)
        {
            if (source == null) return "";
            var result = new StringBuilder();
            for (int i = 0; i < source.Length; i++)
            {
                if (source[i] == '{')
                {
                    int close = source.IndexOf('}', i + 1);
                    if (close > i)
                    {
                        string inner = source.Substring(i + 1, close - i - 1);
                        string[] parts = inner.Split(':');
                        if (int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out int index) && index < args.Length)
                        {
                            int decimals = 0;
                            if (parts.Length < 2 || int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out decimals))
                            {
                                result.Append(parts.Length < 2
                                    ? args[index].ToString(CultureInfo.InvariantCulture)
                                    : args[index].ToString("F" + decimals, CultureInfo.InvariantCulture));
                                i = close;
                                continue;
                            }
                        }
                    }
                }
                result.Append(source[i]);
            }
            return result.ToString();
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
