/*
 * An empty interface that asks nothing of the types that implement it.
 */
namespace Twaddle.Interface
{
	public interface ICursorManager
	{
	}
}
