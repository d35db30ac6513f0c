/*
 * Publishes the entry of _transforms at the index the _id observer reports, e.g. id 1 publishes
 * _transforms[1]. The observer is hooked in Start and disposed on destroy.
 */
using System;
using UnityEngine;

namespace Framework.Mvvm
{
	public class GetTransformByIdBinder : ObservableBehaviour
	{
		[SerializeField, Observes(typeof(Int32))]
		private Observer _id;

		[SerializeField]
		private Transform[] _transforms;


		#region Observables

		private Observable<Transform> _transform;

		#endregion



		protected GetTransformByIdBinder()
		{
			this.AddObservable(nameof(_transform), ref _transform);
		}


		private void Start()
		{
			_id.AddListener<Int32>(OnId);
		}


		private void OnId(Int32 i)
		{
			_transform.Value = _transforms[i];
		}


		private void OnDestroy()
		{
			_id.Dispose();
		}
	}
}
