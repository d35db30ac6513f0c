/*
 * Republishes a deep copy of each value the _objectToClone observer reports, made by
 * JSONParser.Clone using the value's runtime type; a null value is published as null. Nothing is
 * listened to unless the observer is set at Start.
 */
using Framework.Data;
using Framework.Extensions;
using UnityEngine;

namespace Framework.Mvvm
{
	public class CloneObjectBinder : ObservableBehaviour
	{
		[SerializeField, Observes(typeof(System.Object))]
		protected Observer _objectToClone;


		private Observable<System.Object> _clonedObject;



		protected CloneObjectBinder()
		{
			this.AddObservable(nameof(_clonedObject), ref _clonedObject);
		}


		protected virtual void Start()
		{
			if (_objectToClone != null && _objectToClone.IsSet())
			{
				_objectToClone.AddListener<System.Object>(Listener);
			}
		}

		private void Listener(System.Object obj)
		{
			if (obj == null)
			{
				_clonedObject.Value = null;
			}
			else
			{
				_clonedObject.Value = JSONParser.Clone(obj, obj.GetType());
			}
		}


		private void OnDestroy()
		{
			_objectToClone.SafeDispose();
		}
	}
}
