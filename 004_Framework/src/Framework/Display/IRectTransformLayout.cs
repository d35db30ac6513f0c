namespace Framework.Display
{
	/// <summary>
	/// RectTransformLayout's setters for these mark the layout dirty, so changes apply on its next
	/// LateUpdate.
	/// </summary>
	public interface IRectTransformLayout
	{
		float Spacing { get; set; }
		float ExtraPaddingStart { get; set; }
		float ExtraPaddingEnd { get; set; }
	}
}
