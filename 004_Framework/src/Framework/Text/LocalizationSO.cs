/*
 * A creatable asset listing entries, each pairing a language code with its localized string. It
 * has no lookup logic.
 */
using System;
using UnityEngine;

namespace Framework.Text
{
	[CreateAssetMenu(fileName = "Localization", menuName = "Game/Simple/Localization")]
	public class LocalizationSO : ScriptableObject
	{
		[Serializable]
		public class LocalizedString
		{
			public string Language;
			public string Localization;
		}

		public LocalizedString[] Languages;
	}
}
