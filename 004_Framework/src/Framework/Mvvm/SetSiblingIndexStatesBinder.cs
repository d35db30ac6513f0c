/*
 * Moves this transform, or its parent, to the first or last place among its siblings when a state
 * case is applied. Only the flags listed in ExposedProperties take effect.
 */
using UnityEngine;

namespace Framework.Mvvm
{
    public class SetSiblingIndexStatesBinder : StatesBinder<SetSiblingIndexStatesBinder.Properties>
    {
        protected override void OnProperties(Properties properties)
        {
            Transform target = transform;
            // AffectParent is checked first because it changes the target of the two moves that
            // follow.
            if (ExposedProperties.Contains(nameof(properties.AffectParent)))
            {
                if (properties.AffectParent) target = transform.parent;
            }
            if (ExposedProperties.Contains(nameof(properties.SetAsLastSibling)))
            {
                if (properties.SetAsLastSibling) target.SetAsLastSibling();
            }
            // If both flags are set, SetAsFirstSibling runs last, so the target ends up first.
            if (ExposedProperties.Contains(nameof(properties.SetAsFirstSibling)))
            {
                if (properties.SetAsFirstSibling) target.SetAsFirstSibling();
            }
        }
        
        [System.Serializable]
        public class Properties : StatesBinderBase.PropertiesBase
        {
            [SerializeField]
            public bool AffectParent;
            [SerializeField]
            public bool SetAsLastSibling;
            [SerializeField]
            public bool SetAsFirstSibling;
        }
    }
}
