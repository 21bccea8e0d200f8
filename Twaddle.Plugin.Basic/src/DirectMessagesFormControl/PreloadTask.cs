/*
 * Loads the most recent received and sent direct messages for the IUserInfo user, capped at the
 * "StatusesToDisplay" setting, and returns both lists in one PreloadData object. Perform returns
 * object, so the consumer must cast the result back to PreloadData.
 */
using System.Collections.Generic;
using Twaddle.Interface;
using Twaddle.Common.Repository;
using Twaddle.Common.UI;
using Twaddle.Interface.Twitter;
using Twaddle.Common;
using System.Windows.Forms;
using Twaddle.Common.Utilities;

namespace Twaddle.Plugin.Basic.DirectMessagesFormControl
{
  public class PreloadTask : IPreloadTask
  {
    public PreloadTask(IDependencyResolver resolver)
    {
      fResolver = resolver;
    }

    public object Perform()
    {
      IDirectMessageRepository repo = RepositoryFactory.DirectMessageRepository(fResolver.Resolve<IDatabaseFactory>());

      IUserInfo userInfo = fResolver.Resolve<IUserInfo>();

      int displayCount = fResolver.Resolve<IAppSettings>().Get<int>("StatusesToDisplay", Constants.Default.StatusToDisplay);

      List<IDirectMessage> received = repo.RecentReceivedMessages(userInfo.Id, displayCount);
      List<IDirectMessage> sent = repo.RecentSentMessages(userInfo.Id, displayCount);

      // Sent comes before received in the constructor call, the reverse of the order in which they
      // were fetched.
      return new PreloadData(sent, received);
    }

    IDependencyResolver fResolver;
  } // class PreloadTask
} // namespace
