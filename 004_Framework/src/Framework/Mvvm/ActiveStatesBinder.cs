/*
 * Turns the selected state case's targets on and every other case's targets off, switching each
 * target by its kind: a Transform toggles its GameObject, a Renderer its enabled flag, anything
 * else its Behaviour enabled flag. With no case selected (null properties), all cases' targets are
 * switched off.
 */
using System;
using UnityEngine;
using Component = UnityEngine.Component;

namespace Framework.Mvvm
{
    public class ActiveStatesBinder : StatesBinder<ActiveStatesBinder.Properties>
    {
        [Serializable]
        public class Properties : PropertiesBase
        {
            [SerializeField, Required]
            public MultiTargetComponent Component;
        }


        /// <summary>
        /// Targets shared with the selected case are skipped while disabling, so with case A {X, Y}
        /// and case B {Y, Z}, selecting B turns off only X, then turns on Y and Z without Y going
        /// off and on.
        /// </summary>
        protected override void OnProperties(Properties properties)
        {
            for (int i = 0; i < _casesProperties.Length; i++)
            {
                if (_casesProperties[i] != properties)
                {
                    ItemsEnabler(_casesProperties[i].Component.targets, properties.Component.targets, false);
                }
            }

            ItemsEnabler(properties.Component.targets, null, true);
        }


        /// <summary>
        /// Null arrays and null entries are ignored; a null compareItems means every item is
        /// switched.
        /// </summary>
        private void ItemsEnabler(Component[] items, Component[] compareItems, bool enable)
        {
            if (items != null)
            {
                for (int i = items.Length - 1; i >= 0; i--)
                {
                    Component item = items[i];

                    if (item != null)
                    {
                        if (compareItems == null || Array.IndexOf(compareItems, item) == -1)
                        {
                            Enabler(item, enable);
                        }
                    }
                }
            }
        }


        protected override void OnPropertiesNull()
        {
            for (int i = 0; i < _casesProperties.Length; i++)
            {
                ItemsEnabler(_casesProperties[i].Component.targets, null, false);
            }
        }


        private void Enabler(Component c, bool active)
        {
            // IsAssignableFrom also matches RectTransform, so UI targets toggle their whole
            // GameObject.
            if (typeof(Transform).IsAssignableFrom(c.GetType()))
            {
                if (c.gameObject.activeSelf != active)
                {
                    c.gameObject.SetActive(active);
                }
            }
            else if (c is Renderer renderer)
            {
                renderer.enabled = active;
            }
            else
            {
                var behaviour = c as Behaviour;

                if (behaviour.enabled != active)
                {
                    behaviour.enabled = active;
                }
            }
        }
    }
}
