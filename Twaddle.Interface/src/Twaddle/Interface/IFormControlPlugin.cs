/*
 * Plugin kinds that each build a control for the main form, the post form or the direct message
 * form from the resolver.
 */
namespace Twaddle.Interface
{
	public interface IFormControlPlugin : IPlugin
	{
		IFormControl InstantiateFormControl(IDependencyResolver resolver);
	}

	public interface IPostFormControlPlugin : IPlugin
	{
		IPostFormControl InstantiateControl(IDependencyResolver resolver);
	}

	public interface ISendMessageFormControlPlugin : IPlugin
	{
		ISendMessageFormControl InstantiateControl(IDependencyResolver resolver);
	}
}
