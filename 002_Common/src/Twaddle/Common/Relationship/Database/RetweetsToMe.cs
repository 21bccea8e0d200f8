using Twaddle.Interface;

namespace Twaddle.Common.Relationship.Database
{
    /// <summary>
    /// Records which posts are retweets of the account holder's posts, in the RetweetToMe table,
    /// the same way NotifiedStatus keeps its table.
    /// </summary>
    public class RetweetsToMe : NotifiedStatus
    {
        public RetweetsToMe(IDatabaseFactory dbFactory, int preloadCount)
            : base(dbFactory, preloadCount, "RetweetToMe")
        {
        }
    }
}
