namespace Twaddle.Interface
{
	public static class GuiScaleInfoHandler
	{
		public delegate void ScaleChangedHandler(IGuiScaleInfo sender);
	}

	/// <summary>
	/// The factors by which the screen is scaled from the layout's design size.
	/// </summary>
	public interface IGuiScaleInfo
	{
		event GuiScaleInfoHandler.ScaleChangedHandler ScaleChanged;

		float ScaleX { get; }
		float ScaleY { get; }
	}
}
