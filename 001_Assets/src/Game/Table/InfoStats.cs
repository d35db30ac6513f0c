/*
 * Parses an element's info text for its first [S]...[/S] stats block and turns the block's lines
 * into colored rich-text entries grouped by wound count. GetInfoBlock keeps one instance per
 * element in AllInfoStats and parses again on every call. ParseBlock skips the work when the text
 * equals the last parsed text. ParseBlock fills _woundsString and Show, and returns the info with
 * every block replaced by a "[s][/s]" placeholder. GetTextByWounds and ExtractTextByWound then
 * read the grouped entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Framework.Display;
using Game.Common.BinaryData;

namespace Game.Table
{
    public class InfoStats
    {
        /// <summary>
        /// The private constructor adds to this map, so GetInfoBlock returns the same instance for
        /// the same element key.
        /// </summary>
        public static readonly Dictionary<ElementBinaryData, InfoStats> AllInfoStats = new Dictionary<ElementBinaryData, InfoStats>();

        /// <summary>
        /// Maps a wound count to its display lines. Key -1 holds the lines that come before any w=
        /// line.
        /// </summary>
        private readonly Dictionary<int, List<string>> _woundsString = new Dictionary<int, List<string>>();
        /// <summary>
        /// Singleline lets the lazy group span several lines and stop at the first closing tag. The
        /// optional leading \r and \n also take the line break just before the block, so removing
        /// the block leaves no blank line.
        /// </summary>
        private Regex _regex = new Regex(@"\r?\n?\[S\](.*?)\[/S\]", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        /// <summary>
        /// This is the cache key for ParseBlock and starts as null. A first call with null info
        /// therefore returns the initial null result without running the regex.
        /// </summary>
        private string _lastParsedInfo;

        public ShowType Show { get; private set; }

        private string _cleanedInfo;

        /// <summary>
        /// This would ensure that all opened inspects will one by one updated when you move the wounds counter.
        /// </summary>
        public static InfoStats GetInfoBlock(ElementBinaryData element)
        {
            var infoStats = AllInfoStats.TryGetValue(element, out var infoStatsValue) ? infoStatsValue : new InfoStats(element);
            // Parsing after the lookup lets an existing instance pick up edited info text.
            // Unchanged text hits the ParseBlock cache.
            infoStats.ParseBlock(element.Info);
            return infoStats;
        }

        private InfoStats(ElementBinaryData element)
        {
            AllInfoStats.Add(element, this);
        }
        public string ExtractTextByWound(int wound)
        {
            // Returns lines only for an exact key match, joined by newlines. Unlike
            // GetTextByWounds, it does not fall back to a lower wound count.
            if (this._woundsString.TryGetValue(wound, out var list))
            {
                if (list != null)
                {
                    return string.Join("\n", list);
                }
            }

            return string.Empty;
        }
        public string ParseBlock(string info)
        {
            if (_lastParsedInfo == info)
            {
                return _cleanedInfo;
            }

            // Clearing the entries and resetting Show first means a text without a block, or
            // without a d= line, ends with no entries and Default display.
            _woundsString.Clear();

            Show = ShowType.Default;
            _lastParsedInfo = info;

            // Match reads only the first block. Later blocks are still replaced by the placeholder
            // below but add no entries.
            var match = _regex.Match(info);
            if (match.Success)
            {
                var innerBlockText = match.Groups[1].Value;
                var lines = innerBlockText.Trim().Split(new[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);

                int[] woundValues = null;
                foreach (var line in lines)
                {
                    // 1 display type
                    if (line.StartsWith("d="))
                    {
                        if (System.Enum.TryParse(line.Substring("d=".Length), true, out ShowType showType))
                            Show = showType;
                    }
                    // 2 wound limit
                    else if (line.StartsWith("w="))
                    {
                        // Each w= line starts a new group. Every entry line after it goes to all
                        // the wound values listed here, until the next w= line.
                        var woundValueTexts = line.Substring("w=".Length).Split(',');

                        woundValues = new int[woundValueTexts.Length];

                        int i = 0;

                        foreach (var woundValueText in woundValueTexts)
                        {
                            // A failed parse still writes into slot i, but i does not advance, so
                            // the next valid value overwrites it. For example, "w=1, x,3" gives
                            // [1,3] with keys 1 and 3. A repeated value resets that key's list.
                            if (!int.TryParse(woundValueText.Trim(), out woundValues[i])) continue;
                            _woundsString[woundValues[i]] = new List<string>();
                            i++;
                        }
                        // Cuts off the unused tail. If no value parsed, the array is empty rather
                        // than null, so entry lines are dropped until the next w= line.
                        System.Array.Resize(ref woundValues, i);
                    }
                    // 3 wounds values
                    else if (!string.IsNullOrWhiteSpace(line))
                    {
                        // Entry format is code|text|color. One part is text only, two parts give
                        // code and text, and three parts add the color. Any other part count keeps
                        // the default gray.
                        var parts = line.Split('|');
                        var color = "#CCCCCC";
                        if (parts.Length == 3)
                        {
                            color = parts[2];
                        }

                        var icon = "";
                        // Only these eight codes produce a sprite tag. Any other first part is
                        // shown as text only when it is the sole part; otherwise it is dropped.
                        if (parts[0] == "ci" ||
                            parts[0] == "sq" ||
                            parts[0] == "sw" ||
                            parts[0] == "tr" ||
                            parts[0] == "pe" ||
                            parts[0] == "sh" ||
                            parts[0] == "st" ||
                            parts[0] == "he")
                        {
                            icon = $"<sprite name=\"{parts[0]}\" color={DisplayUtils.ConvertFrom3To6CharacterColorCode(color)}>";
                        }
                        var text = parts.Length == 1 ? parts[0] : parts[1];

                        // For example, "tr|Ready|F00" becomes a color tag around a "tr" sprite tag
                        // and "Ready". Both colors come from "F00" passed through
                        // ConvertFrom3To6CharacterColorCode.
                        var displayString = $"<color={DisplayUtils.ConvertFrom3To6CharacterColorCode(color)}>{icon}{text}</color>";

                        // Lines before any w= line go under key -1. GetTextByWounds uses that key
                        // as the fallback for counts below every listed wound value.
                        if (woundValues == null)
                        {
                            if (_woundsString.TryGetValue(-1, out var value))
                            {
                                if (value == null)
                                {
                                    _woundsString[-1] = new List<string>();
                                }
                            }
                            else
                            {
                                _woundsString[-1] = new List<string>();
                            }

                            _woundsString[-1].Add(displayString);
                        }
                        else
                        {
                            foreach (var stat in woundValues)
                            {
                                _woundsString[stat].Add(displayString);
                            }
                        }
                    }
                }
            }


            // Replace covers every block, not just the matched one. SelectedElementInfo later
            // swaps this lowercase placeholder for wound text.
            _cleanedInfo = _regex.Replace(info, "[s][/s]").Trim();
            return _cleanedInfo;
        }

        public string GetTextByWounds(int wounds)
        {
            if (this._woundsString.TryGetValue(wounds, out var list))
            {
                if (list != null)
                {
                    return string.Join("  ", list);
                }
            }

            //W przpadku gdy brak deifnicji W3 -> zostanie wybrat poprzedni w sortowanej tablicy
            List<string> previousElement = null;
            // For example, with keys -1, 2 and 5, wounds 4 gives the key-2 entries and wounds 1
            // gives the key -1 entries. Without key -1, wounds 1 returns an empty string.
            foreach (var item in this._woundsString.OrderBy(p => p.Key))
            {
                if (item.Key > wounds)
                {
                    break;
                }
                previousElement = item.Value;
            }

            if (previousElement == null)
            {
                return "";
            }

            return string.Join("  ", previousElement);
        }

        public enum ShowType
        {
            Default,

            /// <summary>
            /// [S]d=Label[/S]
            /// </summary>
            Label,

            /// <summary>
            /// [S]d=Info[/S]
            /// </summary>
            Info
        }
    }
}
