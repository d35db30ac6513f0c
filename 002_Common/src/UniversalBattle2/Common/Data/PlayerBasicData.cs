namespace Game.Common.Data {
    public enum PlayerRank {
		Guest = 0,
		Registered = 1,
		Pro = 2,
        Moderator = 3,
        Legendary = 4
    }

	public partial class PlayerBasicData {
        public int id;
		public string username;
        public int rank;
        public bool isSpectator;
    }
}
