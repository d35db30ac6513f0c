/*
 * Relays a yes or no answer through a ConditionModel: _setCondition sets the matching flag, raises
 * a change and clears the flag again, and the change handler fires the positive or negative
 * trigger.
 */
using System;
using UnityEngine;

namespace Framework.Mvvm
{
	/// <summary>
	/// Used only to forward and receive simple user responses from one VM to another. Eg. Confirmation Window
	/// </summary>
	public class ConditionVMBinder : ViewModel<ConditionModel>
	{
		[SerializeField, Observes(typeof(ConditionModel))]
		private Observer _requestModel;


		#region Observables

		private ObservableTrigger _negativeTrigger;

		private ObservableTrigger _positiveTrigger;

		private ObservableAction<Boolean> _setCondition;

		#endregion



		public ConditionVMBinder()
		{
			AddObservable(nameof(_negativeTrigger), ref _negativeTrigger);

			AddObservable(nameof(_positiveTrigger), ref _positiveTrigger);

			this.AddObservable(nameof(_setCondition), ref _setCondition).Value = SetCondition;
		}


		protected override void LocateServiceModel()
		{
			if (_requestModel.IsSet())
			{
				// Sharing the request model lets the requesting side see the answer; if the
				// observed value is not a ConditionModel, Model becomes null.
				Model = _requestModel.GetValue<System.Object>() as ConditionModel;
			}
			else
			{
				Model = new ConditionModel();
			}
		}


		private void SetCondition(Boolean positive)
		{
			// A flag is true only during RaiseChange, so afterwards both are false and a later
			// unrelated change fires no trigger.
			if (positive)
			{
				Model.Positive_Trigger = true;
				Model.RaiseChange();
				Model.Positive_Trigger = false;
			}
			else
			{
				Model.Negative_Trigger = true;
				Model.RaiseChange();
				Model.Negative_Trigger = false;
			}
		}


		protected override void OnModelChange()
		{
			if (Model.Positive_Trigger)
			{
				_positiveTrigger.Invoke();
			}
			else if (Model.Negative_Trigger)
			{
				_negativeTrigger.Invoke();
			}
		}
	}
}
