/*
 * Fonts for body text, usernames and dates; CallerMustDisposeFonts says who disposes them.
 */
using System.Drawing;

namespace Twaddle.Interface
{
	public interface IFontRepository
	{
		Font NormalFont { get; }
		Font UsernameFont { get; }
		Font DateFont { get; }
		bool CallerMustDisposeFonts { get; }
	}
}
