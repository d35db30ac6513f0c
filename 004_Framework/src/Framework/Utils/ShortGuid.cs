using System;

namespace Framework.Utils
{
    public struct ShortGuid
    {
        private readonly string _value;

        private ShortGuid(Guid guid)
        {
            _value = Convert.ToBase64String(guid.ToByteArray()).Replace("/", "_").Replace("+", "-").Substring(0, 22);
        }

        public static ShortGuid NewGuid()
        {
            return new ShortGuid(Guid.NewGuid());
        }

        public override string ToString()
        {
            return _value;
        }
    }
}
