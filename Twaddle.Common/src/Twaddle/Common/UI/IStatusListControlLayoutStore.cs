namespace Twaddle.Common.UI
{
	/// <summary>
	/// Layout an item worked out for one width, kept by the list so that drawing does not lay the
	/// item out again. Each item type casts it back to its own store.
	/// </summary>
	public interface IStatusListControlLayoutStore
	{
	}
}
