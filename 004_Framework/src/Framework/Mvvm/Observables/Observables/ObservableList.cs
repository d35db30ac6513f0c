/*
 * An observable whose stored value is an untyped IList but which exposes it as IList<T> and
 * reports List<T> as its value type.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace Framework.Mvvm
{
    public class ObservableList<T> : Observable<IList>
    {
        public ObservableList()
        {
        }

        public ObservableList(IList list)
        {
            _value = list;
        }

        public override Type GetValueType()
        {
            return typeof(List<T>);
        }

        /// <summary>
        /// Reads through the typed Value, so it works only when the stored list also implements
        /// IList&lt;T&gt;; otherwise the cast yields null.
        /// </summary>
        public T GetAtIndex(int index)
        {
            return Value[index];
        }

        public new IList<T> Value
        {
            get { return _value as IList<T>; }
            set
            {
                // An equal list is skipped; any other list is stored as a plain IList through
                // ForceSet.
                if (!EqualityComparer<IList<T>>.Default.Equals(value, _value as IList<T>))
                {
                    ForceSet((value as IList));
                }
            }
        }
    }
}
