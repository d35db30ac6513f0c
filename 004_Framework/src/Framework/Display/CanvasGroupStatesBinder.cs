/*
 * Copies a state's CanvasGroup settings onto every CanvasGroup listed in _target. Only fields
 * whose names appear in ExposedProperties are written, so unexposed settings keep their current
 * values.
 */
using Framework.Mvvm;
using System;
using UnityEngine;

using UnityEngine.UI;

namespace Framework.Display
{
    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasGroupStatesBinder : StatesBinder<CanvasGroupStatesBinder.Properties>
    {
        [Serializable]
        public class Properties : PropertiesBase
        {
            [SerializeField] public float AlphaTrue;
            [SerializeField] public bool Interactable;
            [SerializeField] public bool BlocksRaycasts;
            [SerializeField] public bool IgnoreParentGroups;

        }
        [Serializable]
        public class MultiTargetCanvasGroup : MultiTarget<CanvasGroup> { }

        /// <summary>
        /// These listed groups are the ones written; the CanvasGroup required on this object
        /// changes only if it is also in the list.
        /// </summary>
        [SerializeField] MultiTargetCanvasGroup _target;
        protected override void OnProperties(Properties properties)
        {
            if (_target != null)
            {
                for (int i = 0; i < _target.targets.Length; i++)
                {
                    CanvasGroup target = _target.targets[i];
                    // Each field is checked by its nameof name, so the strings in
                    // ExposedProperties must match the Properties field names exactly. The checks
                    // are independent, so any subset can be applied.
                    if (ExposedProperties.Contains(nameof(Properties.AlphaTrue)))
                    {
                        target.alpha = properties.AlphaTrue;
                    }

                    if (ExposedProperties.Contains(nameof(Properties.Interactable)))
                    {
                        target.interactable = properties.Interactable;
                    }

                    if (ExposedProperties.Contains(nameof(Properties.BlocksRaycasts)))
                    {
                        target.blocksRaycasts = properties.BlocksRaycasts;
                    }

                    if (ExposedProperties.Contains(nameof(Properties.IgnoreParentGroups)))
                    {
                        target.ignoreParentGroups = properties.IgnoreParentGroups;
                    }
                }
            }


        }
    }
}
