/*
 * Test view model that fills two observable lists with fifteen Test_MyModel items each, mixing the
 * ItemA and ItemB templates. The second list holds one ItemC entry, at index 7. Inspector
 * context-menu commands can add an ItemA or ItemB to the first list or remove a random item from
 * it. Each command changes the list in place and then calls Invoke to notify listeners.
 */
using System.Collections.Generic;
using Framework.Mvvm;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Tests
{
    public class Test_ObservableListsVM : ObservableBehaviour
    {
        private ObservableList<Test_MyModel> _list;
        private ObservableList<Test_MyModel> _listAWith1Sticky;

        /// <summary>
        /// Observables are registered in the constructor so they exist before Start assigns their
        /// values.
        /// </summary>
        protected Test_ObservableListsVM()
        {
            AddObservable("_list", ref _list);
            AddObservable("_listAWith1Sticky", ref _listAWith1Sticky);
        }

        private void Start()
        {
            // Templates in order are A A A B A B B B A A A A A A A, at indices 0 to 14.
            List<Test_MyModel> modelList = new List<Test_MyModel>
            {
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemB },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemB },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemB },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemB },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA }
            };

            _list.Value = modelList;


            // Same order as the first list except index 7, which is ItemC instead of ItemB.
            List<Test_MyModel> modelListWith1Sticky = new List<Test_MyModel>
            {
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemB },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemB },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemB },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemC },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA },
                new Test_MyModel { Template = Test_MyModel.Templates.ItemA }
            };

            _listAWith1Sticky.Value = modelListWith1Sticky;
        }

        [ContextMenu("Add One More A")]
        private void AddOneMoreA()
        {
            // Add changes the list in place rather than assigning Value, so Invoke is called to
            // notify listeners.
            _list.Value.Add(new Test_MyModel { Template = Test_MyModel.Templates.ItemA });
            _list.Invoke();
        }

        [ContextMenu("Add One More B")]
        private void AddOneMoreB()
        {
            // Same in-place add and notify as AddOneMoreA, using the ItemB template.
            _list.Value.Add(new Test_MyModel { Template = Test_MyModel.Templates.ItemB });
            _list.Invoke();
        }

        [ContextMenu("Remove Random")]
        private void RemoveRandom()
        {
            // An empty list returns early, since Random.Range(0, 0) yields 0 and RemoveAt(0) would
            // throw.
            if (_list.Value.Count <= 0)
                return;

            // Integer Random.Range excludes its upper bound, so with 15 items the index falls
            // between 0 and 14.
            _list.Value.RemoveAt(Random.Range(0, _list.Value.Count));
            _list.Invoke();
        }
    }

}
