/*
 * Sets Animator triggers and bools from the selected state case, applying each list only when its
 * name is in ExposedProperties. Every trigger that is set is queued and reset in the next
 * LateUpdate, so a trigger the Animator did not consume cannot fire a transition later. Bools stay
 * as they were set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Mvvm
{
	[RequireComponent(typeof(Animator))]
	public class AnimatorStatesBinder : StatesBinder<AnimatorStatesBinder.Properties>
	{
		private Animator _animator;

		private List<String> _triggersToReset = new List<String>();



		#region StatesBinder


		[Serializable]
		public class Properties : PropertiesBase
		{
			[SerializeField]
			public String[] Triggers;

			[SerializeField]
			public BoolProperty[] Booleans;
		}

		[Serializable]
		public class BoolProperty
		{
			[SerializeField]
			public String Name;

			[SerializeField]
			public Boolean Value;
		}


		/// <summary>
		/// The Animator is fetched on first use rather than up front.
		/// </summary>
		protected override void OnProperties(Properties properties)
		{
			if (_animator == null)
			{
				_animator = GetComponent<Animator>();
			}

			if (_animator != null)
			{
				if (ExposedProperties.Contains(nameof(properties.Triggers)))
				{
					for (Int32 i = 0; i < properties.Triggers.Length; i++)
					{
						_animator.SetTrigger(properties.Triggers[i]);
						_triggersToReset.Add(properties.Triggers[i]);
					}
				}

				if (ExposedProperties.Contains(nameof(properties.Booleans)))
				{
					for (Int32 i = 0; i < properties.Booleans.Length; i++)
					{
						_animator.SetBool(properties.Booleans[i].Name, properties.Booleans[i].Value);
					}
				}
			}
		}
		#endregion


		private void LateUpdate()
		{
			if (_animator != null)
			{
				// Removes entries from the front until the queue is empty, resetting each queued
				// trigger, duplicates included.
				while (_triggersToReset.Count > 0)
				{
					_animator.ResetTrigger(_triggersToReset[0]);

					_triggersToReset.RemoveAt(0);
				}
			}
		}
	}
}
