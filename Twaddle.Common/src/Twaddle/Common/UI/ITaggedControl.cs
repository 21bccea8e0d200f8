namespace Twaddle.Common.UI
{
	/// <summary>
	/// Designed to enable a control to be tagged with another value.
	/// </summary>
	public interface ITaggedControl<T>
	{
		/// <summary>
		/// React to the new tag's arrival and make any updates necessary
		/// </summary>
		T Tag { get; set; }
	}
}
