namespace Twaddle.UI.Cache
{
	/// <summary>
	/// A typed weak reference. Target is null once the object has been collected.
	/// </summary>
	public class WeakReference<T> where T : class
	{
		private System.WeakReference fReference;

		public WeakReference(T target)
		{
			fReference = new System.WeakReference(target);
		}

		public T Target
		{
			get { return (T)fReference.Target; }
		}
	}
}
