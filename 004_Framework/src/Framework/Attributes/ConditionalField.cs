/*
 * Field attribute that records the name of another field to check, the values to compare it
 * against, and whether to invert the result.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Framework.Attributes {
    [AttributeUsage(AttributeTargets.Field)]
    public class ConditionalFieldAttribute : PropertyAttribute
    {
        public readonly string FieldToCheck;
        public readonly string[] CompareValues;
        public readonly bool Inverse;

        public ConditionalFieldAttribute(string fieldToCheck, bool inverse = false, params object[] compareValues) {
            FieldToCheck = fieldToCheck;
            Inverse = inverse;
            // Values are stored as upper-case text, so an enum value Foo and the string "foo" both
            // become "FOO".
            CompareValues = compareValues.Select(c => c.ToString().ToUpper()).ToArray();
        }
    }
}
