namespace Framework.Ticker
{
	/// <summary>
	/// Contract for objects that receive a repeated Update call.
	/// </summary>
	public interface IUpdate
	{
		void Update();
	}
}
