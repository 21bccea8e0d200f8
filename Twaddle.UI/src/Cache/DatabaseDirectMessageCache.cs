using System.Data;
using Twaddle.Interface.Twitter;

namespace Twaddle.UI.Cache
{
	/// <summary>
	/// Direct message cache backed by the DirectMessage table. Sender and recipient are read back
	/// as ids only.
	/// </summary>
	public class DatabaseDirectMessageCache : DatabaseTableCache<IDirectMessage>
	{
		public DatabaseDirectMessageCache()
			: base("DirectMessage")
		{
		}

		/// <summary>
		/// The Id column replaces on conflict, so adding a key twice overwrites the row.
		/// </summary>
		public override void Add(long key, IDirectMessage value)
		{
			Execute("insert into DirectMessage (Id, SentByUserId, RecipientUserId, Text, CreatedAt) "
			        + "select @Key, @SentByUserId, @RecipientUserId, @Text, @CreatedAt",
			        new Database.QueryParameter("@Key", key, DbType.Int64),
			        new Database.QueryParameter("@SentByUserId", value.Sender.Id, DbType.Int64),
			        new Database.QueryParameter("@RecipientUserId", value.Recipient.Id, DbType.Int64),
			        new Database.QueryParameter("@Text", value.Text, DbType.String),
			        new Database.QueryParameter("@CreatedAt", value.CreatedAt, DbType.DateTime));
		}

		protected override IDirectMessage FromReader(IDataReader reader)
		{
			return Twaddle.Common.Utilities.DirectMessage.FromReader(reader);
		}
	}
}
