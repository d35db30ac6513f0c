/*
 * Round-trips text through UTF-8, gzip and Base64 so it can travel as a plain string; the
 * decompress side expects exactly what the compress side produces.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Framework.Extensions
{
    public static class GZipStreamExtension
    {
        public static string GZipStringCompress(this string text)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(text);
                    gzip.Write(bytes, 0, bytes.Length);
                }

                // Read only after the inner using has closed the gzip stream, which writes its
                // last block and footer; reading earlier would give truncated output.
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string GZipStringDecompress(this string compressed)
        {
            using (var input = new MemoryStream(Convert.FromBase64String(compressed)))
            using (var gzip = new GZipStream(input, CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
