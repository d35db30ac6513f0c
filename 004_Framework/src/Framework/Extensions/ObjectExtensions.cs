using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Framework.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        ///     Converts an object to an IDictionary&lt;string, object&gt;&gt; of property names and their values
        /// </summary>
        /// <param name="source">The object to convert to an IDictionary&lt;string, object&gt;&gt;</param>
        /// <returns>IDictionary&lt;string, object&gt;&gt;</returns>
        public static IDictionary<string, object> ToDictionary(this object source)
        {
            return source.ToDictionary<object>();
        }

        /// <summary>
        ///     Converts an object's properties that are a given type to an IDictionary&lt;string, T&gt;&gt; of property names and
        ///     their values
        /// </summary>
        /// <param name="source">The object to convert to an IDictionary&lt;string, object&gt;&gt;</param>
        /// <returns>IDictionary&lt;string, object&gt;&gt;</returns>
        public static IDictionary<string, T> ToDictionary<T>(this object source)
        {
            // A null source yields null rather than an empty dictionary.
            if (source == null)
                return null;

            var dictionary = new Dictionary<string, T>();

            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(source))
                AddPropertyToDictionary(property, source, dictionary);

            return dictionary;
        }

        private static void AddPropertyToDictionary<T>(PropertyDescriptor property, object source,
            Dictionary<string, T> dictionary)
        {
            var value = property.GetValue(source);
            // Null property values never pass the type check, so they are left out even when T is
            // object; properties of other types are skipped as well.
            if (IsOfType<T>(value)) dictionary.Add(property.Name, (T)value);
        }

        private static bool IsOfType<T>(object value)
        {
            return value is T;
        }


        public static class New<T>
            where T : new()
        {
            /// <summary>
            /// The lambda is built and compiled once per T, when this class is first used; each
            /// later call only invokes the delegate.
            /// </summary>
            public static readonly Func<T> Create = Expression.Lambda<Func<T>>(Expression.New(typeof(T))).Compile();
        }
        
        public static bool IsNumericType(this Type t)
        {
            // Enums report their underlying type code and so count as numeric. Nullable types
            // report Object and a null type reports Empty, so both give false, as do Char and
            // Boolean.
            var tc = Type.GetTypeCode(t);
            switch (tc)
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }
    }
}
