/*
 * Holds a helper that picks the text to show for a status.
 */
using Twaddle.Interface.Twitter;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.Common.Relationship;
using Twaddle.Common.Repository;
using Twaddle.Common.Twitter.Types;
using Twaddle.Common.Utilities;
using Twaddle.Plugin.Basic.Menu.Commands;

namespace Twaddle.Plugin.Basic.Menu
{
    internal static class ExtensionMethods
    {
        public static string Text(IStatus status)
        {
            string text = null;

            // For a retweet the original tweet's text is returned, not the retweet's own text.
            if (status.RetweetedStatus != null)
            {
                text = status.RetweetedStatus.Text;
            }
            else
            {
                text = status.Text;
            }

            return text;
        }
    }
}
