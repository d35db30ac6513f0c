/*
 * Static string and byte helpers used across the framework, mostly lenient parsers that return
 * zero rather than throwing.
 */
using Framework.Utils;
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Framework.Extensions
{
    public static class StringExtension
    {
        /// <summary>
        /// Copies each char's two bytes in memory order with no text encoding, so "AB" becomes 4
        /// bytes; GetString reverses this.
        /// </summary>
        public static byte[] GetBytes(string str)
        {
            var bytes = new byte[str.Length * sizeof(char)];
            Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static string GetString(byte[] bytes)
        {
            var chars = new char[bytes.Length / sizeof(char)];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        /// <summary>
        /// Returns 0 both for "0" and for text that does not parse, such as "abc" or null.
        /// </summary>
        public static int ToInt(this string str)
        {
            return int.TryParse(str, out var i) ? i : 0;
        }

        /// <summary>
        /// Reads a single digit, so '7' gives 7 and 'x' gives 0.
        /// </summary>
        public static int ToInt(this char c)
        {
            return int.TryParse(c.ToString(), out var i) ? i : 0;
        }

        public static long ToLong(this string str)
        {
            return long.TryParse(str, out var i) ? i : 0;
        }

        /// <summary>
        /// TryParse without a culture argument uses the current culture's decimal separator.
        /// </summary>
        public static float ToFloat(this string str)
        {
            return float.TryParse(str, out var i) ? i : 0.0f;
        }

        public static uint ToUint(this string str)
        {
            return uint.TryParse(str, out var i) ? i : 0;
        }

        public static Hash128 ToHash128(this string str)
        {
            return Hash128.Parse(str);
        }


        public static string[] Split(this string str, string separator)
        {
            return str.Split(new string[1] { separator }, StringSplitOptions.None);
        }

        /// <summary>
        /// Divides twice by 1024, so 1572864 bytes gives "1.5 MB", with the separator set by the
        /// current culture.
        /// </summary>
        public static string ConvertBytesToMegabytes(long bytes)
        {
            return string.Format("{0:N1} MB", bytes /1024f/1024f);
        }

        /// <summary>
        /// Array.Resize puts a shorter copy into the local reference, so ["a","b","c"] returns
        /// ["a","b"] and the caller's array keeps all three.
        /// </summary>
        public static string[] TrimLast(this string[] names)
        {
            if (names.Length == 0)
            {
                return names;
            }
            
            Array.Resize ( ref names , names.Length -1 );
            return names;
        }

        public static string FromBase64(this string encoded)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
        }

        public static string ToBase64(this string decoded)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(decoded));
        }

        /// <summary>
        /// Unlike ToFloat, this throws on text it cannot parse.
        /// </summary>
        public static float FromCommaFormatString(this string s)
        {
            return float.Parse(s, CultureInfo.CurrentCulture);
        }

        public static bool HasProfanity(this string s)
        {
            return Profanity.ContainsProfanity(s);
        }

        /// <summary>
        /// Matches ordinally and only the first occurrence, so ("a-b-c", "-", "+") gives "a+b-c"; a
        /// missing search string returns the text unchanged.
        /// </summary>
        public static string ReplaceFirst(this string text, string search, string replace)
        {
            int pos = text.IndexOf(search, StringComparison.Ordinal);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }

        public static bool IsNotEmpty(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }
    }
}
