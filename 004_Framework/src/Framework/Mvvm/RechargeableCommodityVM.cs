/*
 * Shows a rechargeable commodity. LocateServiceModel takes the recharge action and the model from
 * the logic that the subclass supplies. OnModelChange then publishes the current amount, its split
 * at the threshold, the state, the recharge amount and the next recharge time.
 */
using Framework.Common.Data;
using UnityEngine;

namespace Framework.Mvvm
{
    public abstract class RechargeableCommodityVM : ViewModel<RechargeableCommodityModel>
    {
        protected Observable<RechargeableCommodityLogic.State> _state;
        protected Observable<int> _current;
        protected Observable<int> _threshold;
        protected Observable<int> _capped;
        protected Observable<int> _overflow;
        protected Observable<int> _rechargeAmount;
        protected Observable<long> _nextRechargeTimestamp;
        protected ObservableAction _recharge;
        protected abstract RechargeableCommodityLogic CommodityLogic { get; }

        protected RechargeableCommodityVM()
        {
            AddObservable("_state", ref _state);
            AddObservable("_current", ref _current);
            AddObservable("_threshold", ref _threshold);
            AddObservable("_capped", ref _capped);
            AddObservable("_overflow", ref _overflow);
            AddObservable("_rechargeAmount", ref _rechargeAmount);
            AddObservable("_nextRechargeTimestamp", ref _nextRechargeTimestamp);
            
            AddObservable("_recharge", ref _recharge);
        }

        /// <summary>
        /// The recharge action is bound before Model is assigned, so it is ready before any model
        /// update.
        /// </summary>
        protected override void LocateServiceModel()
        {
            _recharge.Value = CommodityLogic.CheckRecharge;
            Model = CommodityLogic.Commodity;
        }

        protected override void OnModelChange()
        {
            _current.Value = Model.Current;
            _threshold.Value = CommodityLogic.Config.threshold;
            // Capped is the amount up to the threshold, and overflow is the part above it, never
            // less than 0. For example, current 12 with threshold 10 gives capped 10 and overflow
            // 2.
            _capped.Value = Mathf.Min(Model.Current, CommodityLogic.Config.threshold);
            _overflow.Value = Mathf.Min(Mathf.Max(0, Model.Current - CommodityLogic.Config.threshold));
            _state.Value = CommodityLogic.GetState();
            _rechargeAmount.Value = CommodityLogic.Config.rechargeAmount;
            // The next recharge happens one cooldown after the recharge start timestamp.
            _nextRechargeTimestamp.Value = Model.RechargeStartTimestamp + CommodityLogic.Config.rechargeCooldown;
        }
    }
}
