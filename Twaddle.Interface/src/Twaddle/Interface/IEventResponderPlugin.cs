/*
 * A plugin that is handed the dependency resolver through Initialise.
 */
namespace Twaddle.Interface
{
	public interface IEventResponderPlugin : IPlugin
	{
		void Initialise(IDependencyResolver resolver);
	}
}
