/*
 * An observable bool that acts as a one-shot pulse. Assigning true runs the base Invoke while the
 * value reads true, then resets it to false. Assigning false does nothing.
 */
namespace Framework.Mvvm
{
    public class ObservableTrigger : Observable<bool>
    {
        public override bool Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (value)
                {
                    Invoke();
                }
            }
        }

        public override void Invoke()
        {
            _value = true;
            base.Invoke();
            _value = false;
        }
    }
}
