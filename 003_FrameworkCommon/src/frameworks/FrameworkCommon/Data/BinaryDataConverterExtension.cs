/*
 * Lets any object be turned into bytes and back through the BinaryDataConverterParser registered
 * with Locator, using that parser's pooled converters.
 */
using System;

namespace Framework.Common.Data
{
    public static class BinaryDataConverterExtension
    {
        public static byte[] GetBinaryData<T>(this T obj) where T : new()
        {
            var c = Locator.Get<BinaryDataConverterParser>().Binary_Class_Generic(obj);
            // The pooled buffer has spare capacity, so only the first _position bytes are copied
            // out before the converter goes back to the pool.
            var bytes = new byte[c._position];
            Array.Copy(c._bytes, bytes, c._position);
            Locator.Get<BinaryDataConverterParser>().Release(c);
            return bytes;
        }

        public static T GetObject<T>(this byte[] serializedData) where T : new()
        {
            var t = new T();
            var c = Locator.Get<BinaryDataConverterParser>().Binary_Class_Generic(t, serializedData);
            Locator.Get<BinaryDataConverterParser>().Release(c);
            return t;
        }

        /// <summary>
        /// Fills an existing instance in place instead of creating a new one.
        /// </summary>
        public static void SetObject<T>(this T t, byte[] serializedData) where T : new()
        {
            var parser = Locator.Get<BinaryDataConverterParser>();
            parser.Release(parser.Binary_Class_Generic(t, serializedData));
        }
    }
}
