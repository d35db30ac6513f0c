/*
 * Exposes a MarkerModel's id, position and rotation plus its marker coordinates as named
 * observables; while no model is bound, the null-conditional reads pass null.
 */
using Framework.Mvvm;

namespace Game.Table
{
    public class MarkerVM : ViewModel<MarkerModel>
    {
        protected override void SetObservables()
        {
            //non-interactable
            Set(nameof(M.uniqueId), M?.uniqueId);
            Set(nameof(M.x), M?.x);
            Set(nameof(M.y), M?.y);
            Set(nameof(M.rotation), M?.rotation);

            //interactable
            Set(nameof(M.MarkerX), M?.MarkerX);
            Set(nameof(M.MarkerY), M?.MarkerY);
        }
    }
}
