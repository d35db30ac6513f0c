using System;

namespace Framework.Common.Data
{
    public class BaseGameConfigModel
    {
        /// <summary>
        /// Version for cache optimization. Does not need sync.
        /// </summary>
        public uint Version;
    }
}
