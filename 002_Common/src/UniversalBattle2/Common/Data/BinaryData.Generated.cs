// AUTO-GENERATED

using System;
using Framework.Common.Data;
using Framework.Common.Mvvm;
using Game.Common.BinaryData;
using Game.Common.Data;

namespace Game.Common.Data
{
	public partial class PlayerBasicData
	{
		public PlayerRank Rank { get { switch (rank) { case 0: return PlayerRank.Guest; case 1: return PlayerRank.Registered; case 2: return PlayerRank.Pro; case 3: return PlayerRank.Moderator; case 4: return PlayerRank.Legendary; default: throw new ArgumentOutOfRangeException(); } } }
	}
}
