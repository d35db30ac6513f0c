/*
 * Specializes the list model extractor binder for Single elements without adding behaviour.
 */
using System;
using UnityEngine;

namespace Framework.Mvvm
{
    public class Float_ObservableListModelExtractorBinder : ObservableListModelExtractorBinder<Single>
    {
    }
}
