namespace Twaddle.Interface
{
	public interface ICursorManager
	{
		void Show();
		void Hide();
		bool IsVisible { get; }
	}
}
