/*
 * Keeps one child view model per item of an observed list, cloned from _template under this
 * transform, with each child's model set to its item and the children's sibling order matching the
 * list. A plain count is treated as the list 0 to count-1, and a null list removes every child.
 * Children whose items leave the list are destroyed when _destroyInactive is set, otherwise
 * deactivated into a pool that later items reuse before any new clone is made. Each child's
 * ListIndex is set when it is placed or moved.
 */
using Framework.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Mvvm
{
	public class ListBinder : MonoBehaviour
	{
		[SerializeField, Observes(typeof(IList), typeof(Int32))]
		private Observer _listObserver;

		[SerializeField]
		private Boolean _destroyInactive;

		[SerializeField]
		private ViewModelBase _template;


		/// <summary>
		/// Children currently showing items, in list order after each update.
		/// </summary>
		private List<ViewModelBase> _activeVMs = new List<ViewModelBase>();

		private List<ViewModelBase> _inactiveVMsPool = new List<ViewModelBase>();


		private void Start()
		{
			if (_listObserver != null)
			{
				_listObserver.AddListener<IList>(Listener);
				_listObserver.AddListener<Int32>(Listener);
			}
			
			// The template itself stays inactive so it never shows as a list entry.
			if (_template != null && _template.gameObject.activeSelf)
			{
				_template.gameObject.SetActive(false);
			}
		}


		private void Listener(Int32 count)
		{
			// For example, a count of 3 builds {0, 1, 2}, so each child's model is its index.
			Int32[] indices = new Int32[count];

			for (Int32 i = 0; i < count; i++)
			{
				indices[i] = i;
			}

			Listener(indices);
		}


		private void Listener(IList list)
		{
			if (list != null)
			{
				EqualizeActiveVMsList(list);
			}
			else
			{
				for (Int32 i = _activeVMs.Count - 1; i >= 0; i--)
				{
					ViewModelBase vm = _activeVMs[i];

					if (_destroyInactive)
					{
						Destroy(vm.gameObject);
					}
					else
					{
						ToggleVMActive(vm, false);
					}
				}

				_activeVMs.Clear();
			}
		}


		private void EqualizeActiveVMsList(IList list)
		{
			// Walks backwards because both ToggleVMActive and RemoveAt remove entries from
			// _activeVMs.
			for (Int32 i = _activeVMs.Count - 1; i >= 0; i--)
            {
				if (list.IndexOf(_activeVMs[i].ModelObject) == -1)
				{
					if (_destroyInactive)
					{
						Destroy(_activeVMs[i].gameObject);

						_activeVMs.RemoveAt(i);
					}
					else
					{
						ToggleVMActive(_activeVMs[i], false);
					}
				}
			}

			for (int i = 0; i < list.Count; i++)
			{
				// Positions are settled in order: a mismatch at i pulls the matching child to i or
				// places a pooled or new one there, shifting later children down by one.
				if (i >= _activeVMs.Count || !System.Object.Equals(list[i], _activeVMs[i].ModelObject))
				{
					MoveOrCreateVMAt(list[i], i);
				}

				if (_activeVMs[i].transform.GetSiblingIndex() != i)
				{
                    _activeVMs[i].transform.SetSiblingIndex(i);
                }
			}
		}


		private void MoveOrCreateVMAt(object obj, int index)
		{
			ViewModelBase vm;

			for (Int32 i = 0; i < _activeVMs.Count; i++)
			{
				// Matching uses Equals, so an item that is equal but a distinct object reuses the
				// existing child.
				if (System.Object.Equals(_activeVMs[i].ModelObject, obj))
				{
					vm = _activeVMs[i];

					_activeVMs.RemoveAt(i);

					_activeVMs.Insert(index, vm);

                    vm.ListIndex = index;

                    return;
				}
			}

			vm = RentOrCreateVM();

			if (vm != null)
			{
				vm.ModelObject = obj;

				_activeVMs.Insert(index, vm);

                vm.ListIndex = index;
            }
		}


		private ViewModelBase RentOrCreateVM()
		{
			if (_inactiveVMsPool.Count > 0)
			{
				ViewModelBase vm = _inactiveVMsPool[0];

				_inactiveVMsPool.RemoveAt(0);

				vm.gameObject.SetActive(true);

				return vm;
			}
			else
			{
				if (!_template)
				{
					Debug.LogError(string.Format("{0} - Template is set to NULL!", this));
					return null;
				}
				else
				{
					ViewModelBase vm = Instantiate(_template, transform, false);

					// Clones are named after the template and the current active count, e.g. Row
					// (2) when two children are active.
					vm.name = string.Format("{0} ({1})", _template.name, _activeVMs.Count);

					vm.gameObject.SetActive(true);

					return vm;
				}
			}
		}


		private void ToggleVMActive(ViewModelBase vm, Boolean activate)
		{
			if (activate)
			{
				_inactiveVMsPool.Remove(vm);
				_activeVMs.AddUnique(vm);

				if (vm.gameObject.activeSelf == false)
				{
					vm.gameObject.SetActive(true);
				}
			}
			else
			{
				_activeVMs.Remove(vm);
				_inactiveVMsPool.AddUnique(vm);

				if (vm.gameObject.activeSelf)
				{
					vm.gameObject.SetActive(false);
				}
			}
		}




		public ViewModelBase GetVMOfModel(System.Object obj)
		{
			for (Int32 i = 0; i < _activeVMs.Count; i++)
            {
				// Uses reference comparison, unlike the Equals matching used when placing
				// children, and skips inactive children.
				if (_activeVMs[i].ModelObject == obj && _activeVMs[i].gameObject.activeSelf)
				{
					return _activeVMs[i];
				}
			}

			return null;
		}


        private void OnDestroy()
        {
            if (_listObserver != null)
            {
                _listObserver.Dispose();
            }
        }
    }
}
