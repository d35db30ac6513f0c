/*
 * A creatable asset holding an array of dictionary text assets and one LocalizableString. It has
 * no behaviour of its own.
 */
using UnityEngine;

namespace Framework.Text
{
	[CreateAssetMenu(fileName = "LocalizationDictionaries", menuName = "Game/Settings/LocalizationDictionaries")]
	public class LocalizationDictionariesSO : ScriptableObject
	{
		public TextAsset[] Dictionaries;
		
		public LocalizableString SearchString;
	}
}
