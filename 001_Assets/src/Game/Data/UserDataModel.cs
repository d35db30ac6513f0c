/*
 * Observable user record whose integer rank is mapped to PlayerRank for status checks.
 */
using System;
using Framework.Common.Mvvm;
using Game.Common.Data;

namespace Game.Data
{
    public class UserDataModel : ObservableModel
    {
        public int id;
        public string username;
        public int rank;
        public string hashedPassword;
        public int defaultArmyId;

        /// <summary>
        /// Maps 0 to 4 onto Guest through Legendary; any other stored rank throws
        /// ArgumentOutOfRangeException, and HasProStatus throws with it.
        /// </summary>
        public PlayerRank Rank { get { switch (rank) { case 0: return PlayerRank.Guest; case 1: return PlayerRank.Registered; case 2: return PlayerRank.Pro; case 3: return PlayerRank.Moderator; case 4: return PlayerRank.Legendary; default: throw new ArgumentOutOfRangeException(); } } }

        public bool HasProStatus => Rank >= PlayerRank.Pro;
    }
}
