/*
 * Holds the serialized settings shared by every StatesBinder<T>: the observers, the enable mode,
 * the default flag and the per-case evaluator data. GetPropertiesType reports the concrete case
 * type without the generic argument.
 */
using System;
using System.Collections.Generic;
using Framework.Common.Mvvm;
using Framework.Extensions;
using UnityEngine;
using UnityEngine.U2D;

namespace Framework.Mvvm
{
    public abstract class StatesBinderBase : MonoBehaviour
    {
        public class RequiredAttribute : PropertyAttribute { }
        
        /// <summary>
        /// Ignore leaves an evaluator out of both the AND and the OR logic.
        /// </summary>
        public enum Comparer
        {
            Equal,
            NotEqual,
            Higher,
            HigherOrEqual,
            Lower,
            LowerOrEqual,
            Ignore,
        }

        /// <summary>
        /// StatesBinder&lt;T&gt; tells apart only Observer and the other two options, and it treats
        /// OnEnable and Both alike.
        /// </summary>
        protected enum EnableOptions
        {
            Observer,
            OnEnable,
            Both
        }

        public enum Logic
        {
            AND,
            OR
        }
        
        [System.Serializable]
        internal class Evaluator
        {
            [SerializeField]
            internal Comparer Comparer;
            [SerializeField]
            internal int[] States;
            [NonSerialized]
            internal bool CurrentState;
        }
        
        [System.Serializable]
        public class PropertiesBase
        {
            [SerializeField]
            internal Logic Logic;
            [SerializeField]
            internal Evaluator[] Evaluators;
        }
        
        [UnityEngine.HideInInspector]
        [SerializeField, Observes(typeof(int), typeof(Enum), typeof(bool))]
        protected Observer[] _observers;
        
        
        /// <summary>
        /// When set, the last case is the fallback used when nothing else matches.
        /// </summary>
        [UnityEngine.HideInInspector]
        [SerializeField]
        protected bool _hasDefault;

        [HideInInspector, SerializeField]
        protected EnableOptions _enableOption;
        
        /// <summary>
        /// Names of the Properties fields a subclass should apply. Subclasses check them with
        /// nameof.
        /// </summary>
        [SerializeField, HideInInspector]
        public List<string> ExposedProperties = new List<string>();
        
        
        public virtual Type GetPropertiesType()
        {
            return typeof(object);
        }
    }
}
