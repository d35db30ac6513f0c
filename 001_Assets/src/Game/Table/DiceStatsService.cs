/*
 * Flips and saves each dice-stats display flag, then raises the model change so bound view models
 * refresh.
 */
using Framework.Data;
using Framework.Mvvm;

namespace Game.Table
{
    public class DiceStatsService : ModelService<DiceStatsModel>
    {
        public void ToggleTallyUpDiceResults()
        {
            // The model keeps what PlayerPrefsProxy.SetBool returns for the negated value.
            // RaiseChange then reaches DiceStats.OnModelChange.
            Model.TallyUpDiceResults = PlayerPrefsProxy.SetBool(DiceStatsModel.TALLY_UP_DICE_RESULTS, !Model.TallyUpDiceResults);
            Model.RaiseChange();
        }
        
        public void ToggleTallyDownDiceResults()
        {
            Model.TallyDownDiceResults = PlayerPrefsProxy.SetBool(DiceStatsModel.TALLY_DOWN_DICE_RESULTS, !Model.TallyDownDiceResults);
            Model.RaiseChange();
        }
    }
}
