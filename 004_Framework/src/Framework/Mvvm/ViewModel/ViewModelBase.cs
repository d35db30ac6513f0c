/*
 * Base for view models. Only view models that also implement IListItem get a "_listIndex"
 * observable, and ListIndex mirrors its value into that observable.
 */
using System;
using UnityEngine;

namespace Framework.Mvvm
{
    public abstract class ViewModelBase : ObservableBehaviour
    {
        protected Observable<int> _listIndex;

        internal int TemplateId { get; set; }

        private int _listIndexBacking;
        public int ListIndex
        {
            get { return _listIndexBacking; }
            set
            {
                _listIndexBacking = value;
                // This check matches the constructor, which creates _listIndex only for list
                // items. For any other view model, setting 3 just stores 3 in the backing field.
                if (this is IListItem listItem)
                {
                    _listIndex.Value = value;
                }
            }
        }

        public abstract void ForceCallOnModelChange();


        public abstract object ModelObject { get; set; }


        public abstract Type GetModelType();

        protected ViewModelBase()
        {
            if (this is IListItem)
            {
                AddObservable("_listIndex", ref _listIndex, 0);
            }
        }
    }
}
