/*
 * A dice-rolling panel that asks the multiplayer server to roll and reads back the server's result
 * messages. The constructor binds the roll actions and view state to observables. Start resolves
 * the server and data services and subscribes to incoming messages, and OnDestroy removes that
 * subscription. Each roll method sends a request with the local user id. _busy blocks further
 * rolls until OnMultiplayerMessage sees a reply of the same kind.
 */
using Framework.Common;
using Framework.Mvvm;
using Game.Data;
using Game.Languages;
using Game.Multiplayer;
using PlayerIOClient;
using UnityEngine;
using Message = PlayerIOClient.Message;

namespace Game.Table
{
    public class DiceRollerWindow : ObservableBehaviour
    {
        private ObservableAction _roll;
        private ObservableAction _directionalRoll;
        private Observable<int> _faces;
        private Observable<int> _directionalAngle;
        private ObservableTrigger _directionalAngleTrigger;
        private Observable<string> _directionText;
        /// <summary>
        /// Amount of dice per standard roll, limited to 1–100 by the pagination model created in
        /// the constructor.
        /// </summary>
        private Observable<PaginationModel> _diceAmountPagination;
        /// <summary>
        /// Set while a standard or directional request is waiting for its reply, so repeated clicks
        /// send nothing.
        /// </summary>
        private Observable<bool> _busy;

        private ObservableAction _roll_1d6;
        private ObservableAction _roll_2d6;

        private IMultiplayerServerService _multiplayer;
        private IDataService _dataService;

        public DiceRollerWindow()
        {
            // Each observable is registered under its field's name, and actions get their handler
            // method as their value.
            AddObservable(nameof(_roll), out _roll).Value = Roll;
            AddObservable(nameof(_directionalRoll), out _directionalRoll).Value = DirectionalRoll;
            AddObservable(nameof(_faces), out _faces, 6);
            AddObservable(nameof(_directionalAngle), out _directionalAngle, 0);
            AddObservable(nameof(_directionalAngleTrigger), out _directionalAngleTrigger);
            AddObservable(nameof(_directionText), out _directionText, null);
            AddObservable(nameof(_diceAmountPagination), out _diceAmountPagination, null).Value =
                new PaginationModel {Min = 1, Max = 100, CurrentValue = 1, Name = Words.amount};
            AddObservable(nameof(_busy), out _busy, false);

            AddObservable(nameof(_roll_1d6), out _roll_1d6).Value = Roll_1d6;
            AddObservable(nameof(_roll_2d6), out _roll_2d6).Value = Roll_2d6;
        }

        void Start()
        {
            _multiplayer = Locator.Get<IMultiplayerServerService>();
            _dataService = Locator.Get<IDataService>();
            // Messages arrive only after this subscription, so a reply sent before Start would not
            // clear _busy.
            _multiplayer.SetOnMessageDelegate(OnMultiplayerMessage);
        }

        void Roll()
        {
            if (_busy.Value)
            {
                return;
            }
            
            _busy.Value = true;
            // The clamped value is written back, so the view shows what was actually requested: 1
            // becomes 2 and 50 becomes 20.
            _faces.Value = Mathf.Clamp(_faces.Value, 2, 20);
            // The request carries the user id, the face count and the dice amount, in that order.
            _multiplayer.SendMessage("Dice", _dataService.UserData.id, _faces.Value, _diceAmountPagination.Value.CurrentValue);
        }

        void Roll_1d6()
        {
            if (_busy.Value)
            {
                return;
            }
            
            Locator.Get<IMultiplayerServerService>()
                .SendMessage("Dice", Locator.Get<IDataService>().UserData.id, 6, 1);
        }
        
        void Roll_2d6()
        {
            if (_busy.Value)
            {
                return;
            }
            
            Locator.Get<IMultiplayerServerService>()
                .SendMessage("Dice", Locator.Get<IDataService>().UserData.id, 6, 2);
        }

        void DirectionalRoll()
        {
            if (_busy.Value)
            {
                return;
            }
            
            _busy.Value = true;
            _multiplayer.SendMessage("DirectionalDice", _dataService.UserData.id);
        }

        /// <summary>
        /// A "Dice" reply only releases _busy, while a "DirectionalDice" reply also carries the
        /// angle at index 1 and a hit flag at index 2.
        /// </summary>
        private void OnMultiplayerMessage(object sender, Message message)
        {
            if (message.Type == "Dice")
            {
                _busy.Value = false;
            }
            else if (message.Type == "DirectionalDice")
            {
                _busy.Value = false;
                
                int angle = message.GetInt(1);
                bool hit = message.GetBoolean(2);
                
                _directionalAngle.Value = angle;

                // Angle 45 with a hit becomes "45°" followed by the localized hit word; without a
                // hit it stays "45°".
                string label = angle + "°";
                if (hit)
                {
                    label += " " + Words.andHit.Localize();
                }

                _directionText.Value = label;
                // Fired after both the angle and the text are set, so listeners read the new
                // values.
                _directionalAngleTrigger.Invoke();
            }
        }
        private void OnDestroy()
        {
            _multiplayer.SetOnMessageDelegate(OnMultiplayerMessage, false);
        }
    }
}
