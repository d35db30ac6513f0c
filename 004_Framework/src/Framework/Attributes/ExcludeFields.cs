/*
 * Class attribute listing field names to exclude; it may be applied several times, each instance
 * holding its own list.
 */
using System;

namespace Framework.Attributes {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ExcludeFields : Attribute {
        public readonly string[] Fields;

        public ExcludeFields(params string[] fields) {
            Fields = fields;
        }
    }
}
