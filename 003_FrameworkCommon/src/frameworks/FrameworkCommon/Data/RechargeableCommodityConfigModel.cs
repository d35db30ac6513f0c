/*
 * Serializable settings for a rechargeable counter: max, threshold, recharge step and cooldown.
 */
using System;

namespace Framework.Common.Data
{
    [Serializable]
    public class RechargeableCommodityConfigModel
    {
        public int max;

        public int threshold;

        public int rechargeAmount;

        public uint rechargeCooldown;
    }
}
