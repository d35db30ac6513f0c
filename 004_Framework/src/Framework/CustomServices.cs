/*
 * Optional component whose Init Main calls after registering the core services.
 */
using Framework.Mvvm;

namespace Framework
{
    public abstract class CustomServices : ObservableBehaviour
    {
        public abstract void Init();
    }
}
