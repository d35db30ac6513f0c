namespace Framework.Tooltips
{
	/// <summary>
	/// Declares no members; the tooltip operations are on TooltipService.
	/// </summary>
	public interface ITooltipService
	{
	}
}
