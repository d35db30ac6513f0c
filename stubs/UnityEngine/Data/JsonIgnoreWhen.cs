// Stand-in for the LitJson enum shipped with Unity IAP (used by its JsonAnnotations): when a member is ignored.
using System;

namespace LitJson
{
    [Flags]
    public enum JsonIgnoreWhen
    {
        Never = 0,
        Serializing = 1,
        Deserializing = 2
    }
}
