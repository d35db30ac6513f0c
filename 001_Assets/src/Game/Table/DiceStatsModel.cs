/*
 * Holds the two dice-stats display flags, loaded from saved player preferences when the model is
 * built, with "tally up" on and "tally down" off by default.
 */
using Framework.Common.Mvvm;
using Framework.Data;

namespace Game.Table
{
    public class DiceStatsModel : ObservableModel
    {
        /// <summary>
        /// Preference keys shared with DiceStatsService so loading and saving use the same entries.
        /// </summary>
        public const string TALLY_UP_DICE_RESULTS = "TALLY_UP_DICE_RESULTS";
        public const string TALLY_DOWN_DICE_RESULTS = "TALLY_DOWN_DICE_RESULTS";

        public DiceStatsModel()
        {
            TallyUpDiceResults = PlayerPrefsProxy.GetBool(TALLY_UP_DICE_RESULTS, true);
            TallyDownDiceResults = PlayerPrefsProxy.GetBool(TALLY_DOWN_DICE_RESULTS, false);
            
        }
        
        public bool TallyUpDiceResults { get; set; }
        public bool TallyDownDiceResults { get; set; }
    }
}
