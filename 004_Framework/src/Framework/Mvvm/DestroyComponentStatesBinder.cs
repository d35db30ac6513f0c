/*
 * Destroys the selected case's target components or, for Transform targets, their whole
 * GameObjects, since Unity cannot remove a Transform on its own. An exposed Delay takes precedence
 * and destroys after that delay. Otherwise an exposed Immediate that is true destroys at once,
 * with asset destruction allowed. In every other case destruction is the normal deferred kind.
 */
using Framework.Extensions;
using System;
using UnityEngine;
using Component = UnityEngine.Component;

namespace Framework.Mvvm
{
	public class DestroyComponentStatesBinder : StatesBinder<DestroyComponentStatesBinder.Properties>
	{
		#region StatesBinder


		[Serializable]
		public class Properties : PropertiesBase
		{
			[SerializeField]
			public Single Delay;

			[SerializeField]
			public Boolean Immediate;

			[SerializeField, Required]
			public MultiTargetComponent Target;
		}


		protected override void OnProperties(Properties properties)
		{
			properties.Target.targets.SafeArrayForEach(delegate(Component c)
			{
				// Null targets and targets without a transform are skipped.
				if (c != null && c.transform != null && c.transform.root != null)
				{
					if (ExposedProperties.Contains(nameof(Properties.Delay)))
					{
						if (c is Transform)
						{
							Destroy(c.gameObject, properties.Delay);
						}
						else
						{
							Destroy(c, properties.Delay);
						}
					}
					else if (ExposedProperties.Contains(nameof(Properties.Immediate)) && properties.Immediate)
					{
						if (c is Transform)
						{
							DestroyImmediate(c.gameObject, true);
						}
						else
						{
							DestroyImmediate(c, true);
						}
					}
					else
					{
						if (c is Transform)
						{
							Destroy(c.gameObject);
						}
						else
						{
							Destroy(c);
						}
					}
				}
			});
		}
		#endregion
	}
}
