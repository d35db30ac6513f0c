/*
 * Rules for a counter that refills over time. While Current is below threshold, each elapsed
 * rechargeCooldown, measured in Timestamp seconds, adds rechargeAmount. HasEnough and the
 * constructor call CheckRecharge first, so refills that are already due are applied before any
 * check. Each change raises the model's change event.
 */
namespace Framework.Common.Data
{
    public class RechargeableCommodityLogic
    {
        public enum State
        {
            Undefined = 0,
            Recharging = 1,
            Full = 2,
            Overflow = 3,
        }
        
        public RechargeableCommodityModel Commodity { get; }
        public RechargeableCommodityConfigModel Config { get; }

        public RechargeableCommodityLogic(RechargeableCommodityModel commodity,
                                          RechargeableCommodityConfigModel config)
        {
            Commodity = commodity;
            Config = config;
            CheckRecharge();
        }

        /// <returns>false if was unable to use all requested resources, in which case nothing is changed</returns>
        public bool Use(int amount)
        {
            if (HasEnough(amount))
            {
                // The clock starts only when a use crosses from at or above threshold to below it.
                // If Current is already below, the running cooldown continues. Uses may still
                // leave Current above threshold.
                if (Commodity.Current >= Config.threshold && Commodity.Current - amount < Config.threshold)
                {
                    Commodity.RechargeStartTimestamp = Timestamp.Now();
                }
                Commodity.Current -= amount;
                Commodity.RaiseChange();
                return true;
            }
            return false;
        }

        public bool HasEnough(int amount)
        {
            CheckRecharge();
            return Commodity.Current >= amount;
        }

        public void CheckRecharge()
        {
            var updated = false;
            // Catches up several elapsed periods in one call. Advancing the start by exactly one
            // cooldown each pass keeps leftover time. With threshold 5, amount 1, cooldown 60,
            // Current 2, start 0 and now 130, the loop runs twice, ending at Current 4 with start
            // 120. A nonpositive rechargeAmount stops the loop.
            while (Commodity.Current < Config.threshold &&
                   Commodity.RechargeStartTimestamp + Config.rechargeCooldown <= Timestamp.Now() &&
                   Config.rechargeAmount > 0)
            {
                // Refills come in whole steps, so Current can pass threshold. With Current 4,
                // amount 3 and threshold 5, one step gives 7, which is the Overflow state.
                Commodity.Current += Config.rechargeAmount;
                Commodity.RechargeStartTimestamp += Config.rechargeCooldown;
                updated = true;
            }

            if (updated)
            {
                Commodity.RaiseChange();
            }
        }

        public State GetState()
        {
            if (Commodity.Current < Config.threshold)
            {
                return State.Recharging;
            }

            if (Commodity.Current == Config.threshold)
            {
                return State.Full;
            }

            if (Commodity.Current > Config.threshold)
            {
                return State.Overflow;
            }

            return State.Undefined;
        }

        public void Reset()
        {
            // Sets the start so that start plus cooldown equals now plus one, which makes the next
            // refill due one second from now.
            Commodity.RechargeStartTimestamp = (Timestamp.Now() - Config.rechargeCooldown) + 1;
            Commodity.RaiseChange();
        }
    }
}
