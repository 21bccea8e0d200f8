/*
 * A parameterless void delegate for handing over any action without arguments.
 */
namespace Twaddle.Interface
{
	public delegate void AnonymousDelegate();
}
