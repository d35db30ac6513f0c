/*
 * Holds named observables; ObservableBehaviourBase registers each one here by name.
 */
using System.Collections.Generic;


namespace Framework.Mvvm
{
    public interface IHasObservables
    {
        Dictionary<string, IObservable> Observables { get; set; }
    }
}
