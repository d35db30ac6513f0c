/*
 * Maps each serializable type to its BinaryDataParser and runs it over pooled BinaryDataConverter
 * instances. Binary_Class_Generic takes a converter from the pool and sets it to write mode when
 * no bytes are given, or to read mode at the given position. It then runs the type's parser on
 * that converter. Callers copy out what they need and hand the converter back with Release.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Framework.Common.Data
{
    public class BinaryDataConverterParser
    {
        private Dictionary<Type, IBinaryDataParser> _parsers;
        private BinaryDataConverterPool _pool = new BinaryDataConverterPool();

        public BinaryDataConverterParser()
        {
            _parsers = new Dictionary<Type, IBinaryDataParser>();
        }

        public BinaryDataConverterParser(IBinaryDataConverterGenerated generated)
        {
            _parsers = new Dictionary<Type, IBinaryDataParser>();
            foreach (var binaryDataParser in generated.Parsers)
            {
                Add(binaryDataParser.Key, binaryDataParser.Value);
            }
        }

        /// <summary>
        /// Dictionary.Add throws if the type is already registered; SetParser links the type's
        /// parser back to this instance.
        /// </summary>
        public void Add(Type t, IBinaryDataParser p)
        {
            _parsers.Add(t, p);
            p.SetParser(this);
        }

        public BinaryDataParser<T> GetBinaryDataParser<T>()
        {
            // Throws KeyNotFoundException for an unregistered type, and returns null if the
            // registered parser is not a BinaryDataParser<T>.
            return _parsers[typeof(T)] as BinaryDataParser<T>;
        }

        internal BinaryDataConverter Binary_Class_Generic<T>(T item, byte[] bytes = null, int position = 0)
        {
            var c = _pool.Get(bytes, position);
            (_parsers[typeof(T)] as BinaryDataParser<T>).Parse(c, item);
            return c;
        }

        internal void Release(BinaryDataConverter c)
        {
            _pool.Release(c);
        }

        public byte[] GetBinaryData<T>(T obj) where T : new()
        {
            var c = Binary_Class_Generic(obj);
            var bytes = new byte[c._position];
            Array.Copy(c._bytes, bytes, c._position);
            _pool.Release(c);
            return bytes;
        }

        public T GetObject<T>(byte[] serializedData) where T : new()
        {
            var t = new T();
            Release(Binary_Class_Generic(t, serializedData));
            return t;
        }

        public void SetObject<T>(T t, byte[] serializedData) where T : new()
        {
            Release(Binary_Class_Generic(t, serializedData));
        }
    }

    class BinaryDataConverterPool
    {
        /// <summary>
        /// ConcurrentBag lets converters be taken and returned from several threads; Get creates a
        /// new one only when the bag is empty.
        /// </summary>
        readonly ConcurrentBag<BinaryDataConverter> _items = new ConcurrentBag<BinaryDataConverter>();

        internal void Release(BinaryDataConverter item)
        {
            _items.Add(item);
        }

        internal BinaryDataConverter Get(byte[] bytes = null, int position = 0)
        {
            var instance = _items.TryTake(out var item) ? item : new BinaryDataConverter();
            instance.Init(bytes, position);
            return instance;
        }
    }
}
