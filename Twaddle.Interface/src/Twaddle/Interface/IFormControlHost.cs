namespace Twaddle.Interface
{
	/// <summary>
	/// The main form as a form control sees it.
	/// </summary>
	public interface IFormControlHost : IGuiScaleInfo, IDependency
	{
		bool AllowRefresh { set; }
	}
}
