using Twaddle.Interface.Twitter;

namespace Twaddle.Interface
{
	public enum PreProcessResult
	{
		Continue
	}

	/// <summary>
	/// Changes a pending item before it is sent, and sees the result once it has been.
	/// </summary>
	public interface IPendingItemProcessorPlugin : IPlugin
	{
		void Initialise(IDependencyResolver resolver);

		PreProcessResult PreProcess(IPendingTweet pending);
		void PostProcess(IPendingTweet pending, IStatus status);

		PreProcessResult PreProcess(IPendingDirectMessage pending);
		void PostProcess(IPendingDirectMessage pending, IDirectMessage message);
	}
}
