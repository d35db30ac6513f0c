/*
 * Publishes the entry of _objects at the index the _id observer reports, e.g. id 2 publishes
 * _objects[2]. The observer is hooked in Start and disposed on destroy.
 */
using System;
using UnityEngine;

namespace Framework.Mvvm
{
	public class GetObjectByIdBinder : ObservableBehaviour
	{
		[SerializeField, Observes(typeof(Int32))]
		private Observer _id;

		[SerializeField]
		private UnityEngine.Object[] _objects;


		#region Observables

		private Observable<UnityEngine.Object> _object;

		#endregion



		protected GetObjectByIdBinder()
		{
			this.AddObservable(nameof(_object), ref _object);
		}


		private void Start()
		{
			_id.AddListener<Int32>(OnId);
		}


		private void OnId(Int32 i)
		{
			_object.Value = _objects[i];
		}


		private void OnDestroy()
		{
			_id.Dispose();
		}
	}
}
