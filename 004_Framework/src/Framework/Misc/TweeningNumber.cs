using Framework.Text;
using TMPro;
using UnityEngine;

namespace Framework.Misc
{
    public class TweeningNumber : MonoBehaviour
    {
        public double CurrentValue { get; private set; }

        /// <summary>
        /// CurrentValue is updated even when no TMP_Text is attached; the text then shows the value
        /// with comma separators.
        /// </summary>
        public void Set(double value)
        {
            CurrentValue = value;
            var text = GetComponent<TMP_Text>();
            if (text)
            {
                text.text = NumberToString.Parse(value, NumberToString.Format.CommaSeparated);
            }
        }
    }
}
