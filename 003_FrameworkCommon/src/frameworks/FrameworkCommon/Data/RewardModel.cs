/*
 * Serializable pair of a type id and an amount.
 */
using System;

namespace Framework.Common.Data
{
    [Serializable]
    public class RewardModel
    {
        public int TypeId;
        public int Amount;
    }
}
