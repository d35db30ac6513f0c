/*
 * Serializable model of how many times the game has loaded and whether counting has finished.
 */
using System;
using Framework.Common.Mvvm;

namespace Framework.Utils
{
    [Serializable]
    public class GameLoadsCounterModel : ObservableModel
    {
        public int TimesLoaded;
        public bool Done;
    }
}
