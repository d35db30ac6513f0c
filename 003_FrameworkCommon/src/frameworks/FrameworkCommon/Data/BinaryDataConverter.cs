/*
 * Reads and writes a compact binary format through one set of Get methods that work in either
 * direction. After Init with no bytes, each call appends its argument to a growing buffer and
 * returns it. After Init with a byte array, each call ignores its argument, reads the next value
 * at the cursor and advances the cursor. This lets one parse routine per type, run through
 * BinaryDataConverterParser, both serialize and deserialize. Nested objects carry an int length
 * prefix and collections an int element count, and counts and sizes read back are checked against
 * the remaining bytes before anything is allocated.
 */
using System;
using System.Collections.Generic;

namespace Framework.Common.Data
{
    /// <summary>
    /// Overlays a float and four bytes on the same memory, so GetFloat can take the float's bytes
    /// in memory order without allocating.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Explicit)]
    internal struct ByteFloat
    {
        [System.Runtime.InteropServices.FieldOffset(0)]
        public float v;
        [System.Runtime.InteropServices.FieldOffset(0)]
        public byte a;
        [System.Runtime.InteropServices.FieldOffset(1)]
        public byte b;
        [System.Runtime.InteropServices.FieldOffset(2)]
        public byte c;
        [System.Runtime.InteropServices.FieldOffset(3)]
        public byte d;
    }
    public interface IBinaryDataConverterGenerated
    {
        Dictionary<Type, IBinaryDataParser> Parsers { get; }
    }

    /// <summary>
    /// Implemented by per-type parsers; SetParser receives the owning BinaryDataConverterParser
    /// when the parser is added, and that is the parser GetT and GetArrayT need for nested types.
    /// </summary>
    public interface IBinaryDataParser
    {
        void SetParser(BinaryDataConverterParser parser);
    }

    public sealed class BinaryDataConverter
    {
        /// <summary>
        /// Initial buffer size, and also the spare room added on each growth.
        /// </summary>
        private const int INCREMENTAL_BYTES = 64;
        /// <summary>
        /// True when Init was given no bytes; every Get method branches on it to choose between
        /// writing and reading.
        /// </summary>
        private bool _isSerializing;

        /// <summary>
        /// Internal so the parser and the extension methods can copy the first _position bytes out
        /// after writing.
        /// </summary>
        internal byte[] _bytes;

        /// <summary>
        /// First buffer allocated for writing; each later write-mode Init starts from it again,
        /// even if earlier writing grew _bytes into a larger array.
        /// </summary>
        private byte[] _originalReferenceBytes;
        /// <summary>
        /// Cursor: the next byte to write or to read; after writing, it equals the number of bytes
        /// produced.
        /// </summary>
        internal int _position;

        /// <summary>
        /// Null bytes means write mode from position 0; otherwise read mode over the given array
        /// from position. Returns this so the pool can chain the call.
        /// </summary>
        public BinaryDataConverter Init(byte[] bytes = null, int position = 0)
        {
            _isSerializing = bytes == null;

            if(_isSerializing)
            {
                if(_originalReferenceBytes == null)
                {
                    _bytes = new byte[INCREMENTAL_BYTES];
                    _originalReferenceBytes = _bytes;
                }
                // Old content is overwritten, not cleared; only the first _position bytes are
                // meaningful.
                _bytes = _originalReferenceBytes;
                _position = 0;

            }
            else
            {
                _bytes = bytes;
                _position = position;
            }
            return this;
        }

        void AddToByte(byte b)
        {
            IncreaseBytesSize(1);
            _bytes[_position] = b;
            _position++;
        }

        /// <summary>
        /// Copies only the first length bytes of the source, after making room for all of them at
        /// once.
        /// </summary>
        void AddToBytes(byte[] bytes, int length)
        {
            IncreaseBytesSize(length);
            for(var i = 0; i < length; i++)
            {
                _bytes[_position] = bytes[i];
                _position++;
            }
        }

        /// <summary>
        /// Reads an int count and rejects it when it is negative or when even minimum-size elements
        /// could not fit in the remaining bytes. Example: with 10 bytes left and minElementSize 4,
        /// at most 2 elements fit, so a count of 3 throws before any array is allocated.
        /// </summary>
        private int GetCount(int minElementSize)
        {
            var size = GetInt();
            if(size < 0 || size > (_bytes.Length - _position) / minElementSize)
            {
                throw new ArgumentOutOfRangeException(nameof(size), size, "Element count exceeds the remaining data.");
            }
            return size;
        }

        /// <summary>
        /// Grows only when needed, to the required size plus 64 spare bytes. Example: length 64,
        /// position 62 and amount 4 need 66 bytes, so the buffer becomes 130 bytes.
        /// </summary>
        void IncreaseBytesSize(int amount)
        {
            var totalSize = _position + amount;
            if(_bytes.Length < totalSize)
            {
                Array.Resize(ref _bytes, totalSize + INCREMENTAL_BYTES);
            }
        }

        /// <summary>
        /// Strings carry a ushort prefix: 0 for empty, ushort.MaxValue for null, otherwise the
        /// UTF-8 byte count followed by those bytes. Example: "héllo" is 6 UTF-8 bytes, so it takes
        /// 8 bytes in all.
        /// </summary>
        public string GetString(string s = "")
        {
            if(_isSerializing)
            {
                if(s == null)
                {
                    GetUShort(ushort.MaxValue);
                }
                else if(s == string.Empty)
                {
                    GetUShort(0);
                }
                else
                {
                    var counter = (ushort) System.Text.Encoding.UTF8.GetByteCount(s);

                    GetUShort(counter);
                    IncreaseBytesSize(counter);
                    var c = System.Text.Encoding.UTF8.GetBytes(s,0,s.Length,_bytes, _position);
                    _position += c;
                }
            }
            else
            {
                var counter = GetUShort(0);
                if(counter == 0)
                {
                    s = string.Empty;
                }
                else if(counter == ushort.MaxValue)
                {
                    s = null;
                }
                else
                {
                    // Decodes counter bytes, not characters, to match the byte count that was
                    // written.
                    s = System.Text.Encoding.UTF8.GetString(_bytes, _position, counter);
                    _position += counter;
                }
            }
            return s;
        }

        /// <summary>
        /// In write mode the argument is appended and returned unchanged; in read mode it is
        /// ignored.
        /// </summary>
        public byte GetByte(byte b = 0)
        {
            if(_isSerializing)
            {
                AddToByte(b);
                return b;
            }
            return _bytes[_position++];
        }

        /// <summary>
        /// Only the low byte is stored, and it reads back as 0 to 255, so values outside that range
        /// come back different.
        /// </summary>
        public int GetTinyInt(int b = 0)
        {
            return GetByte((byte) b);
        }

        public uint GetTinyUint(uint b = 0)
        {
            return GetByte((byte) b);
        }

        /// <summary>
        /// Writes the four bytes low byte first, so 0x01020304 becomes 04 03 02 01. Reading uses
        /// BitConverter at the cursor and then advances by 4.
        /// </summary>
        public int GetInt(int i = 0)
        {
            if(_isSerializing)
            {
                AddToByte((byte) i);
                AddToByte((byte) (i >> 8));
                AddToByte((byte) (i >> 16));
                AddToByte((byte) (i >> 24));
            }
            else
            {
                i = BitConverter.ToInt32(_bytes, _position);
                _position = _position + 4;
            }
            return i;
        }

        public uint GetUInt(uint i = 0)
        {
            if(_isSerializing)
            {
                var bytes = BitConverter.GetBytes(i);
                AddToBytes(bytes, bytes.Length);
            }
            else
            {
                i = BitConverter.ToUInt32(_bytes, _position);
                _position = _position + 4;
            }
            return i;
        }

        public ushort GetUShort(ushort i = 0)
        {
            if(_isSerializing)
            {
                var bytes = BitConverter.GetBytes(i);
                AddToBytes(bytes, bytes.Length);
            }
            else
            {
                i = BitConverter.ToUInt16(_bytes, _position);
                _position = _position + 2;
            }
            return i;
        }

        public long GetLong(long i = 0)
        {
            if(_isSerializing)
            {
                var bytes = BitConverter.GetBytes(i);
                AddToBytes(bytes, bytes.Length);
            }
            else
            {
                i = BitConverter.ToInt64(_bytes, _position);
                _position = _position + 8;
            }
            return i;
        }

        /// <summary>
        /// Stored as one byte; any nonzero byte reads back as true.
        /// </summary>
        public bool GetBool(bool b = false)
        {
            if(_isSerializing)
            {
                AddToByte((byte) (b ? 1 : 0));
            }
            else
            {
                b = _bytes[_position++] != 0;
            }
            return b;
        }

        /// <summary>
        /// Writes the float's four bytes in memory order through ByteFloat; reading turns them back
        /// into a float with BitConverter.ToSingle.
        /// </summary>
        public float GetFloat(float f = 0)
        {
            if(_isSerializing)
            {
                ByteFloat bf = new ByteFloat()
                {
                    v = f
                };

                AddToByte(bf.a);
                AddToByte(bf.b);
                AddToByte(bf.c);
                AddToByte(bf.d);
            }
            else
            {
                f = BitConverter.ToSingle(_bytes, _position);
                _position = _position + 4;
            }
            return f;
        }

        /// <summary>
        /// Nested objects are length-prefixed. Writing serializes t into a separate pooled
        /// converter, writes that converter's byte count, copies its bytes and releases it. Reading
        /// ignores t, creates a new T, checks the size against the remaining data, and parses in
        /// place from the cursor with a pooled converter. It then advances by the stored size,
        /// however far the nested parse read. Example: a 12-byte object occupies 16 bytes.
        /// </summary>
        public T GetT<T>(BinaryDataConverterParser parser, T t = default(T)) where T:new()
        {
            if(_isSerializing)
            {
                var c = parser.Binary_Class_Generic(t);
                GetInt(c._position);
                AddToBytes(c._bytes, c._position);
                parser.Release(c);
            }
            else
            {
                t = new T();
                var size = GetInt();
                if(size < 0 || size > _bytes.Length - _position)
                {
                    throw new ArgumentOutOfRangeException(nameof(size), size, "Object size exceeds the remaining data.");
                }
                // The pooled converter starts just after the size prefix and reads from the same
                // array.
                parser.Release(parser.Binary_Class_Generic(t, _bytes, _position));
                _position += size;
            }

            return t;
        }

        /// <summary>
        /// Goes through GetArrayT and always returns a new list; a null list is written as zero
        /// elements.
        /// </summary>
        public List<T> GetListT<T>(BinaryDataConverterParser parser, List<T> list = null) where T : new()
        {
            return new List<T>(GetArrayT(parser, (list == null) ? Array.Empty<T>() : list.ToArray()));
        }

        /// <summary>
        /// Writes an int count, then each element as a length-prefixed object; arr must not be null
        /// when writing.
        /// </summary>
        public T[] GetArrayT<T>(BinaryDataConverterParser parser, T[] arr = null) where T: new()
        {
            if(_isSerializing)
            {
                GetInt(arr.Length);
                var pos = _position;
                for(var i = 0; i < arr.Length; i++)
                {
                    GetT(parser, arr[i]);
                    // After the first element, reserves its size times the element count beyond
                    // the cursor, so later elements mostly avoid repeated growth. Example: a
                    // 20-byte first element and 5 elements reserve 100 bytes.
                    if(i == 0)
                    {
                        IncreaseBytesSize((_position - pos) * arr.Length);
                    }
                }
            }
            else
            {
                // Each element has at least its 4-byte size prefix, hence the minimum of 4.
                var size = GetCount(4);
                arr = new T[size];
                for(var i = 0; i < size; i++)
                {
                    arr[i] = GetT<T>(parser, default);
                }
            }

            return arr;
        }

        public List<string> GetListString(List<string> list = null)
        {
            return new List<string>(GetArrayString((list == null) ? new string[0] : list.ToArray()));
        }

        public string[] GetArrayString(string[] arr = null)
        {
            if(_isSerializing)
            {
                GetInt(arr.Length);

                foreach (var s in arr)
                {
                    GetString(s);
                }
            }
            else
            {
                // Each string needs at least its 2-byte prefix.
                var size = GetCount(2);
                var list = new List<string>();
                for(var i = 0; i < size; i++)
                {
                    list.Add(GetString());
                }
                arr = list.ToArray();
            }

            return arr;
        }

        public List<int> GetListInt(List<int> list = null)
        {
            return new List<int>(GetArrayInt((list == null) ? new int[0] : list.ToArray()));
        }

        public int[] GetArrayInt(int[] arr = null)
        {
            if(_isSerializing)
            {
                GetInt(arr.Length);

                foreach(var s in arr)
                {
                    GetInt(s);
                }
            }
            else
            {
                var size = GetCount(4);
                var list = new List<int>();
                for(var i = 0; i < size; i++)
                {
                    list.Add(GetInt());
                }
                arr = list.ToArray();
            }

            return arr;
        }

        public List<uint> GetListUInt(List<uint> list = null)
        {
            return new List<uint>(GetArrayUInt((list == null) ? new uint[0] : list.ToArray()));
        }

        public uint[] GetArrayUInt(uint[] arr = null)
        {
            if(_isSerializing)
            {
                GetInt(arr.Length);
                foreach(var s in arr)
                {
                    GetUInt(s);
                }
            }
            else
            {
                var size = GetCount(4);
                var list = new List<uint>();
                for(uint i = 0; i < size; i++)
                {
                    list.Add(GetUInt());
                }
                arr = list.ToArray();
            }

            return arr;
        }

        public List<float> GetListFloat(List<float> list = null)
        {
            return new List<float>(GetArrayFloat((list == null) ? new float[0] : list.ToArray()));
        }

        public float[] GetArrayFloat(float[] arr = null)
        {
            if(_isSerializing)
            {
                GetInt(arr.Length);

                foreach(var s in arr)
                {
                    GetFloat(s);
                }
            }
            else
            {
                var size = GetCount(4);
                var list = new List<float>();
                for(var i = 0; i < size; i++)
                {
                    list.Add(GetFloat());
                }
                arr = list.ToArray();
            }

            return arr;
        }

        public bool[] GetArrayBool(bool[] arr = null)
        {
            if(_isSerializing)
            {
                GetInt(arr.Length);

                foreach(var s in arr)
                {
                    GetBool(s);
                }
            }
            else
            {
                // Each bool is exactly one byte, so the minimum element size is 1.
                var size = GetCount(1);
                var list = new List<bool>();
                for(var i = 0; i < size; i++)
                {
                    list.Add(GetBool());
                }
                arr = list.ToArray();
            }

            return arr;
        }
    }
}
