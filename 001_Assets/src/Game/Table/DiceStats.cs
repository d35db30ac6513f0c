/*
 * Shows each player's dice history as per-die-type histograms and two persisted "tally" display
 * switches. On Start it subscribes to server messages and requests "DiceRolls". The reply's byte
 * payload becomes a DiceRollsList, which FillData groups by user and face count into
 * _playersRolls. The switch values live in DiceStatsModel. The toggle actions call
 * DiceStatsService, which changes the model, and OnModelChange copies the model back into the
 * observables.
 */
using System.Collections.Generic;
using Framework.Common;
using Framework.Common.Data;
using Framework.Mvvm;
using Game.Chat;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Multiplayer;
using PlayerIOClient;

namespace Game.Table
{
    /// <summary>
    /// M is the shared DiceStatsModel and S the DiceStatsService that changes it.
    /// </summary>
    public class DiceStats : ViewModelService<DiceStatsModel, DiceStatsService>
    {
        /// <summary>
        /// One entry per user who has rolls, each holding a histogram for every face count that
        /// user rolled.
        /// </summary>
        private ObservableList<PlayerRollerData> _playersRolls;
        private Observable<bool> _hasRolls;
        private Observable<bool> _tallyUpDiceResults;
        private ObservableAction _toggleTallyUpDiceResults;
        private Observable<bool> _tallyDownDiceResults;
        private ObservableAction _toggleTallyDownDiceResults;

        private IMultiplayerServerService _multiplayer;

        public DiceStats()
        {
            AddObservable(nameof(_playersRolls), out _playersRolls, null);
            AddObservable(nameof(_hasRolls), out _hasRolls, false);
            AddObservable(nameof(_tallyUpDiceResults), out _tallyUpDiceResults, false);
            AddObservable(nameof(_toggleTallyUpDiceResults), out _toggleTallyUpDiceResults);
            AddObservable(nameof(_tallyDownDiceResults), out _tallyDownDiceResults, false);
            AddObservable(nameof(_toggleTallyDownDiceResults), out _toggleTallyDownDiceResults);
        }

        /// <summary>
        /// Runs when the model raises a change, for example after a toggle in the service, and
        /// mirrors both flags into the view.
        /// </summary>
        protected override void OnModelChange()
        {
            _tallyUpDiceResults.Value = M.TallyUpDiceResults;
            _tallyDownDiceResults.Value = M.TallyDownDiceResults;
        }
        
        protected override void OnServiceInitialized()
        {
        }

        protected override void Start()
        {
            _multiplayer = Locator.Get<IMultiplayerServerService>();
            // The handler is subscribed before the request is sent, so the reply can be received.
            _multiplayer.SetOnMessageDelegate(OnMultiplayerMessage);
            _multiplayer.SendMessage("DiceRolls");
            base.Start();

            // The toggle actions forward straight to the service, which persists the flag and
            // raises the model change.
            _toggleTallyUpDiceResults.Value = S.ToggleTallyUpDiceResults;
            _toggleTallyDownDiceResults.Value = S.ToggleTallyDownDiceResults;
        }

        void OnMultiplayerMessage(object sender, Message message)
        {
            if (message.Type == "DiceRolls")
            {
                // The whole roll history arrives as one byte array in field 0 and is decoded into
                // a DiceRollsList.
                DiceRollsList diceRolls = message.GetByteArray(0).GetObject<DiceRollsList>();
                FillData(diceRolls);
            }
        }

        private void FillData(DiceRollsList diceRolls)
        {
            // A null list, a null inner list or an empty one only sets _hasRolls to false and
            // leaves _playersRolls as it was.
            if (diceRolls != null && diceRolls.diceRolls?.Count > 0)
            {
                _hasRolls.Value = true;

                // Id-to-name lookup built from the chat's current player list. Ids not in that
                // list are shown as "UserId: n".
                Dictionary<int, string> usernamesFromPlayerId = new Dictionary<int, string>();

                foreach (PlayerBasicData player in Locator.Get<ChatService>().Model.Players)
                {
                    usernamesFromPlayerId[player.id] = player.username;
                }

                Dictionary<int, PlayerRollerData > rollsByUserId = new Dictionary<int, PlayerRollerData>();
                
                foreach (DiceRollData diceRollData in diceRolls.diceRolls)
                {
                    string username = $"UserId: {diceRollData.userId}";
                    if (usernamesFromPlayerId.ContainsKey(diceRollData.userId))
                    {
                        username = usernamesFromPlayerId[diceRollData.userId];
                    }

                    if (!rollsByUserId.ContainsKey(diceRollData.userId))
                    {
                        // A user gets one PlayerRollerData, created on their first roll record and
                        // reused for later ones.
                        rollsByUserId[diceRollData.userId] = new PlayerRollerData
                        {
                            username = username, 
                            diceRollOccurrences = new Dictionary<int, DiceRollOccurrencesData>()
                        };
                    }

                    if (!rollsByUserId[diceRollData.userId].diceRollOccurrences.ContainsKey(diceRollData.faces))
                    {
                        rollsByUserId[diceRollData.userId].diceRollOccurrences[diceRollData.faces] = new DiceRollOccurrencesData
                        {
                            faces = diceRollData.faces,
                            occurrences = new List<int>(new int[diceRollData.faces])
                        };
                    }

                    // amount counts individual dice. A record with results [3,3,6] adds 3.
                    rollsByUserId[diceRollData.userId].diceRollOccurrences[diceRollData.faces].amount += diceRollData.results.Count;
                    foreach (int result in diceRollData.results)
                    {
                        // Result r is counted at index r-1. For a six-faced die, [3,3,6] leaves
                        // occurrences as [0,0,2,0,0,1].
                        rollsByUserId[diceRollData.userId].diceRollOccurrences[diceRollData.faces].occurrences[result - 1]++;
                    }
                }
                
                List<PlayerRollerData > rolls = new List<PlayerRollerData>();
                foreach (KeyValuePair<int,PlayerRollerData> roll in rollsByUserId) {
                    rolls.Add(roll.Value);
                }

                // Order follows the dictionary's enumeration and is not sorted by name or id.
                _playersRolls.Value = rolls;
            }
            else
            {
                _hasRolls.Value = false;
            }
        }
        
        protected override void OnDestroy()
        {
            _multiplayer.SetOnMessageDelegate(OnMultiplayerMessage, false);
            base.OnDestroy();
        }
    }
}
