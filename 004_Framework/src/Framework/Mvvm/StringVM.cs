/*
 * A string view model whose value can be set from the inspector in Awake. It has no reaction of
 * its own to model changes.
 */
using Framework.Attributes;

namespace Framework.Mvvm
{
    public class StringVM : ViewModel<string>
    {
        [UnityEngine.SerializeField]
        private bool _serializedValue;
        [UnityEngine.SerializeField, Framework.Attributes.ConditionalField(nameof(_serializedValue), false)]
        private string _value;

        void Awake()
        {
            // The inspector value is used only when _serializedValue is set. Otherwise Model stays
            // as assigned from outside.
            if (_serializedValue)
            {
                Model = _value;
            }
        }
	
        protected override void OnModelChange()
        {
        }
    }
}
