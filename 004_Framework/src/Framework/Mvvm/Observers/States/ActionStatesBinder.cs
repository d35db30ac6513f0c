/*
 * State binder whose per-state properties name one action and an array of actions. When a state's
 * properties are applied, it invokes them, optionally after a delay. The delay only counts when
 * "Delay" is among the exposed properties.
 */
using System;
using System.Collections;
using Framework.Extensions;
using UnityEngine;
using UnityEngine.Events;

namespace Framework.Mvvm
{
    public class ActionStatesBinder : StatesBinder<ActionStatesBinder.Properties>
    {
        [Serializable]
        public class Properties : PropertiesBase
        {
            
            [SerializeField]
            public ActionObserver ActionObserver;
            [SerializeField]
            public ActionObserver[] MultiActionsObserver; 
    
            [SerializeField]
            public float Delay;
        }
        
        protected override void OnProperties(Properties properties)
        {
            // The enumerator is created once and either run as a coroutine or stepped by hand.
            var coroutine = OnPropertiesEnumerator(properties);
            if (ExposedProperties.Contains("Delay") && properties.Delay > 0.0f)
            {
                StartCoroutine(coroutine);
            }
            else
            {
                // With no effective delay, the enumerator never yields, so a single MoveNext runs
                // the whole body synchronously within this call.
                coroutine.MoveNext();
            }
        }
        
        private IEnumerator OnPropertiesEnumerator(Properties properties)
        {
            if (ExposedProperties.Contains("Delay"))
            {
                if (properties.Delay > 0.0f)
                {
                    yield return new WaitForSeconds(properties.Delay);
                }
            }
            
            if (properties.ActionObserver.IsSet())
            {
                properties.ActionObserver.Invoke();
            }
            // The array is invoked whether or not it is exposed; each entry's Invoke does nothing
            // when unset.
            if (properties.MultiActionsObserver != null && properties.MultiActionsObserver.Length > 0)
            {
                for (int i = 0; i < properties.MultiActionsObserver.Length; i++)
                {
                    properties.MultiActionsObserver[i].Invoke();    
                }
            }
        }
        
        /// <summary>
        /// In a new component, ActionObserver starts exposed by default.
        /// </summary>
        private void Reset()
        {
            ExposedProperties.AddUnique(nameof(Properties.ActionObserver));
        }
    }
}
