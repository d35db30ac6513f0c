/*
 * Base for typed binary parsers that share a BinaryDataConverterParser. The parser must be
 * assigned with SetParser before BaseParse is used, because BaseParse relies on it.
 */
using System;
using System.Collections.Concurrent;

namespace Framework.Common.Data
{
    public abstract class BinaryDataParser<T> : IBinaryDataParser
    {
        protected BinaryDataConverterParser _parser;

        public abstract void Parse(BinaryDataConverter c, T item);

        public void SetParser(BinaryDataConverterParser parser)
        {
            _parser = parser;
        }

        /// <summary>
        /// Hands the same converter and item to whichever parser the shared lookup returns for
        /// BaseT, so a parser for T can reuse the parsing for a base type.
        /// </summary>
        public void BaseParse<BaseT>(BinaryDataConverter c, BaseT item)
        {
            _parser.GetBinaryDataParser<BaseT>().Parse(c, item);
        }


        /// <summary>
        /// Reports T, the item type this parser handles.
        /// </summary>
        public Type GetBinaryType()
        {
            return typeof(T);
        }
    }
}
