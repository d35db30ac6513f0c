/*
 * Serializable, observable state of a rechargeable counter: current amount and the recharge clock
 * start.
 */
using System;

namespace Framework.Common.Data
{
    [Serializable]
    public class RechargeableCommodityModel : Framework.Common.Mvvm.ObservableModel
    {
        public int Current;
        public long RechargeStartTimestamp;

        /// <summary>
        /// Copies both fields from another model, then raises one change event.
        /// </summary>
        public void Resync(RechargeableCommodityModel model)
        {
            Current = model.Current;
            RechargeStartTimestamp = model.RechargeStartTimestamp;

            RaiseChange();
        }
    }
}
