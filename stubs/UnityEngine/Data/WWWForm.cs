// Stand-in for the Unity engine (UnityEngine.WWWForm): form fields encoded as application/x-www-form-urlencoded, or as
// multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<(string name, byte[] value, string fileName, string mime)> _fields = new List<(string, byte[], string, string)>();
        private readonly string _boundary = "----UnityStandIn" + Guid.NewGuid().ToString("N");
        private bool _multipart;

        public void AddField(string fieldName, string value) => _fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            _multipart = true;
            _fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = _multipart ? "multipart/form-data; boundary=\"" + _boundary + "\"" : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                if (!_multipart) return Encode(_fields.Select(f => (f.name, Encoding.UTF8.GetString(f.value))));
                var stream = new MemoryStream();
                void Write(string s) { var b = Encoding.UTF8.GetBytes(s); stream.Write(b, 0, b.Length); }
                foreach (var f in _fields)
                {
                    Write("--" + _boundary + "\r\n");
                    Write("Content-Disposition: form-data; name=\"" + f.name + "\"" + (f.fileName != null ? "; filename=\"" + f.fileName + "\"" : "") + "\r\n");
                    Write("Content-Type: " + (f.mime ?? "text/plain; charset=\"utf-8\"") + "\r\n\r\n");
                    stream.Write(f.value, 0, f.value.Length);
                    Write("\r\n");
                }
                Write("--" + _boundary + "--\r\n");
                return stream.ToArray();
            }
        }

        internal static byte[] Encode(IEnumerable<KeyValuePair<string, string>> fields) => Encode(fields.Select(p => (p.Key, p.Value)));
        private static byte[] Encode(IEnumerable<(string name, string value)> fields)
            => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(f.value ?? ""))));
    }
}
