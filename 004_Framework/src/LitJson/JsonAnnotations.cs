using System;
using System.Collections.Generic;

namespace LitJson
{
    [AttributeUsage (AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonIgnore : Attribute
    {
        /// <summary>
        /// Holds bit flags, so test each case with a bitwise AND or HasFlag.
        /// </summary>
        public JsonIgnoreWhen Usage { get; private set; }

        /// <summary>
        /// With no argument, the member is ignored both when writing and when reading.
        /// </summary>
        public JsonIgnore() : this(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)
        {
        }

        /// <summary>
        /// A shorthand way of specifying whether the annotated
        /// property is ignored when decoding JSON.
        /// </summary>
        /// <param name="usage">
        /// The JSON-handling situations for which the annotated property will be ignored.
        /// Can be a single value or a combination of the bitwise values defined in
        /// <see cref="JsonIgnoreWhen"/>.
        /// </param>
        public JsonIgnore(JsonIgnoreWhen usage)
        {
            Usage = usage;
        }
    }

    /// <summary>
    /// Allows specifying additional properties to skip when decoding JSON-serialized
    /// objects.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public class JsonIgnoreMember : Attribute
    {
        /// <summary>
        /// The names of the properties or fields to ignore.
        /// </summary>
        public HashSet<string> Members { get; private set; }

        /// <param name="members">
        /// Names of the properties and/or fields to ignore when decoding JSON.
        /// </param>
        public JsonIgnoreMember(params string[] members) : this((ICollection<string>) members) { }

        /// <param name="members">
        /// Names of the properties and/or fields to ignore when decoding JSON.
        /// </param>
        public JsonIgnoreMember(ICollection<string> members)
        {
            // The params overload casts its array to reach this constructor. Copying into a
            // HashSet drops duplicate names, and later changes to the caller's collection have no
            // effect. A null collection makes the HashSet constructor throw.
            Members = new HashSet<string>(members);
        }
    }

    /// <summary>
    /// Explicitly marks a property for inclusion when decoding JSON, regardless of
    /// whether its access level is public.
    /// </summary>
    [AttributeUsage (AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonInclude : Attribute { }

    /// <summary>
    /// Accepts multiple alternative names when deserializing an object from JSON.
    /// </summary>
    [AttributeUsage (AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonAlias : Attribute
    {
        /// <summary>
        /// Each attribute carries one alias. A member needing several alternative names needs
        /// several attributes.
        /// </summary>
        public string          Alias     { get; private set; }
        /// <summary>
        /// Defaults to false, so without it only the alias name is matched.
        /// </summary>
        public bool AcceptOriginal { get; private set; }

        /// <param name="aliasName">
        /// An alternative member name to look for in object properties.
        /// </param>
        ///
        /// <param name="acceptOriginalName">
        /// If set to <c>true</c>, the object field or property that the attribute
        /// is placed at will be serialized and deserialized with its original name.
        /// </param>
        public JsonAlias (string aliasName, bool acceptOriginalName = false)
        {
            Alias = aliasName;
            AcceptOriginal = acceptOriginalName;
        }
    }
}
