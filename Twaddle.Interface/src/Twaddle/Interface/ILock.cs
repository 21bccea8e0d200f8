/*
 * Declares only Set and Reset; implementers decide what those switch.
 */
namespace Twaddle.Interface
{
	public interface ILock
	{
		void Set();
		void Reset();
	}
}
