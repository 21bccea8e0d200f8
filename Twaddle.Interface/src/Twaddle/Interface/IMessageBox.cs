using System;
using System.Drawing;

namespace Twaddle.Interface
{
	/// <summary>
	/// Shows a message with buttons and returns the Id of the button chosen.
	/// </summary>
	public interface IMessageBox : IDependency, IDisposable
	{
		string Show(string title, string content, params IMessageBoxButton[] buttons);
	}

	/// <summary>
	/// A button drawn by the message box; the mouse methods return whether the button took the
	/// event.
	/// </summary>
	public interface IMessageBoxButton
	{
		string Id { get; }
		Rectangle Bounds { get; set; }
		Rectangle RequiredSize(IMessageBox parent, Graphics gfx);
		void Draw(IMessageBox parent, Graphics gfx, Rectangle bounds);
		bool MouseDown(IMessageBoxButtonHandler handler, Point point);
		bool MouseMoved(IMessageBoxButtonHandler handler, Point point);
		bool MouseUp(IMessageBoxButtonHandler handler, Point point);
	}

	public interface IMessageBoxButtonHandler
	{
		void RedrawButton(IMessageBoxButton button);
		void ButtonClicked(IMessageBoxButton button);
	}
}
