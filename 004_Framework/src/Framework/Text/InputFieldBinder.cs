using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Common;
using Framework.Display;
using Framework.Extensions;
using Framework.Mvvm;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Framework.Text
{
	/// <summary>
	/// Two-way binding between a TMP_InputField and a string or int observable, plus Tab and
	/// Shift+Tab focus cycling between the input fields that are visible.
	/// </summary>
	[RequireComponent(typeof(TMP_InputField))]
	[DisallowMultipleComponent]
	public class InputFieldBinder : ObservableBehaviour
	{
		private ObservableAction _select;

		[Observes(typeof(string), typeof(int))]
		[SerializeField]
		[Header("Auto writes back to Observable")]
		private Observer _stringObserver;

		[Tooltip("Triggered when user submits.")]
		[SerializeField, Space]
		private ActionObserver _onSubmit;

		[Tooltip("Triggered when user selects out of text.")]
		[SerializeField]
		private ActionObserver _onEndEdit;

		[Tooltip("Triggered when user changes text.")]
		[SerializeField]
		private ActionObserver _onChangeText;

		private TMP_InputField _inputField;

		private string _selectedString;
		private Observable<bool> _selected;

		public InputFieldBinder()
		{
			// Registers the selection state and the Select action under these names.
			AddObservable("_selected", ref _selected, false);
			AddObservable("_select", ref _select).Value = Select;
		}

		private void Start()
		{
			_inputField = GetComponent<TMP_InputField>();
			// Without the field or a bound observer nothing is wired, so neither edits nor
			// observable changes are synced.
			if (_inputField == null || _stringObserver == null)
			{
				return;
			}

			_inputField.onSubmit.AddListener(Submit);
			_inputField.onSelect.AddListener(OnSelect);
			_inputField.onDeselect.AddListener(OnDeselect);
			_inputField.onEndEdit.AddListener(OnEndEdit);
			_inputField.onValueChanged.AddListener(OnEdit);
			_stringObserver.AddListener<string>(OnChange);
			_stringObserver.AddListener<int>(OnChange);
		}

		public void Select()
		{
			// Select can be called before Start has run, so the field is fetched here if needed.
			if (_inputField == null)
			{
				_inputField = GetComponent<TMP_InputField>();
			}

			_selected.Value = true;
			_inputField.Select();
			_inputField.ActivateInputField();
		}

		private void OnChange(string s)
		{
			// A null value is shown as an empty field.
			if (string.IsNullOrEmpty(s))
			{
				s = string.Empty;
			}

			_inputField.text = s;
		}

		private void OnChange(int i)
		{
			_inputField.text = i.ToString();
		}

		private void OnEdit(string s)
		{
			// When the edit is cancelled, the text captured on select is written back, so the
			// observable returns to its value from before editing.
			if (_inputField.wasCanceled)
			{
				s = _selectedString;
			}

			// Text that does not parse as an int, such as "12a" or an empty string, leaves an int
			// observable unchanged.
			if (_stringObserver.IsSet())
			{
				if (_stringObserver.Observable.GetValueType() == typeof(string))
				{
					((Observable<string>) _stringObserver.Observable).Value = s;
				}
				else if (_stringObserver.Observable.GetValueType() == typeof(int) && int.TryParse(s, out var number))
				{
					((Observable<int>) _stringObserver.Observable).Value = number;
				}
			}

			// Text assigned from the observable while the field is unfocused also arrives here,
			// but it does not raise the change action.
			if (_inputField.isFocused)
			{
				_onChangeText.Invoke();
			}
		}

		private void OnSelect(string s)
		{
			_selectedString = s;
			_selected.Value = true;
		}

		private void OnDeselect(string s)
		{
			_selected.Value = false;
		}

		private void OnEndEdit(string s)
		{
			OnEdit(s);

			if (!_inputField.wasCanceled)
			{
				_onEndEdit.Invoke();
			}
		}

		private void Submit(string s)
		{
			OnEdit(s);

			// A submit that arrives while Space is held does not fire _onSubmit.
			if (!_inputField.wasCanceled && !Input.GetKey(KeyCode.Space))
			{
				_onSubmit.Invoke();
			}
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Tab))
			{
				// Every binder runs this check, but only the binder whose own field is focused
				// moves the focus in the branch below.
				var selectables = FindObjectsOfType<TMP_InputField>();
				//if the list is empty, no selectable was found
				if (selectables.Length <= 0)
				{
					return;
				}

				//Get all selectables
				var selectablesList = selectables.ToList();
				//we remove the ones whose first raycast hit isn't the caret, which is a child of the inputField.
				for (var i = selectablesList.Count - 1; i >= 0; i--)
				{
					//We get the selectable position on UI space and cast a ray from that position.
					var pointerEventData = new PointerEventData(EventSystem.current)
					{
						position = ScreenSizeHelper.UICamera.WorldToScreenPoint(selectablesList[i].textComponent.transform.position)
					};
					var raycastResults = new List<RaycastResult>();
					EventSystem.current.RaycastAll(pointerEventData, raycastResults);
					//if we found anything, and the first hit isn't the caret, is not a valid hit
					if (raycastResults.Count > 0)
					{
						if (raycastResults[0].gameObject.name == "Caret")
						{
							continue;
						}
					}

					// A field is also removed when nothing is hit at its text position.
					selectablesList.RemoveAt(i);
				}

				/*
				 * If we found more than 1 selectable, we sort them by position:
				 * The ones on top of the list should be the ones on the top of the screen.
				 * The ones on the bottom of the list should be the ones on the bottom of the screen.
				 */
				if (selectablesList.Count > 1)
				{
					// Sorts by larger y first, then by smaller x. For example, (0,100) comes
					// before (0,50), and (-20,50) comes before (30,50).
					selectablesList.Sort((a, b) =>
					{
						if (a.transform.position.y < b.transform.position.y)
						{
							return 1;
						}

						if (a.transform.position.y > b.transform.position.y)
						{
							return -1;
						}

						if (a.transform.position.x < b.transform.position.x)
						{
							return -1;
						}

						if (a.transform.position.x > b.transform.position.x)
						{
							return 1;
						}

						return 0;
					});
				}

				//The last active selectable can be found on the eventSystem.
				var last = EventSystem.current.currentSelectedGameObject;
				//If nothing is selected yet, we select the first element of our list
				if (selectablesList.Count > 0 && last == null)
				{
					selectablesList[0].ActivateInputField();
					selectablesList[0].Select();
				}

				/*
				 * We find the index of the current selectable in the list
				 * If we found it, we select the next element in our list of selectables.
				 * If it's the last, we go back to the first.
				 */
				else if (selectablesList.Count > 1 && _inputField.isFocused)
				{
					// The index is -1 when this field was filtered out as covered, and then focus
					// stays where it is.
					var i = selectablesList.IndexOf(_inputField);
					if (i != -1)
					{
						TMP_InputField next;
						//with shift held we go backwards
						if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
						{
							//we go to the previous or the last if current is the first
							next = selectablesList.GetPreviousOrLoop(i);
						}
						else
						{
							//we go to the next or the first if current is the last
							next = selectablesList.GetNextOrLoop(i);
						}

						next.ActivateInputField();
						next.Select();
					}
				}
			}
		}

		private void OnDestroy()
		{
			_stringObserver.Dispose();
		}
	}
}
