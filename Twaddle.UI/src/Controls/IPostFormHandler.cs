using Twaddle.Interface;

namespace Twaddle.UI.Controls
{
    /// <summary>
    /// Handles cancellation and submission events from the PostForm.
    /// </summary>
    public interface IPostFormHandler : IDependency
    {
        void Cancelled(BaseForm form);
        /// <summary>
        /// Receives the form and the tweet left pending by its submission.
        /// </summary>
        void Submitted(BaseForm form, IPendingTweet pending);
    }
}
