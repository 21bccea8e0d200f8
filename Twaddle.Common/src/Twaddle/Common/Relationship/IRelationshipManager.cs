namespace Twaddle.Common.Relationship
{
	/// <summary>
	/// Manages one kind of relationship, each described by an item of type T.
	/// </summary>
	public interface IRelationshipManager<T>
	{
		/// <summary>
		/// Does the requested relationship already exist
		/// </summary>
		bool Exists (T item);
		/// <summary>
		/// Create a new instance of the relationship
		/// </summary>
		void Create (T item);
		/// <summary>
		/// Remove an instance of the relationship
		/// </summary>
		void Destroy (T item);
		/// <summary>
		/// A mechanism for bulk creation without inherting bulkload, for
		/// storage controllers who don't want to store these relationships
		/// in a large contiguous manner and require a large data input rate.
		/// The caller must somehow guarentee these items don't already
		/// exist.
		/// </summary>
		void BulkCreate (T [] items);
	}
}
