namespace Twaddle.Interface
{
	/// <summary>
	/// How much of a resource a plugin uses, from None up to Huge.
	/// </summary>
	public enum UsageAmount
	{
		None,
		Minimal,
		Low,
		Medium,
		High,
		Huge
	}
}
