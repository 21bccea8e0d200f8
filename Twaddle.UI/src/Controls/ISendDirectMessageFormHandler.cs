/*
 * Receives the outcome of a direct message form, either cancelled or submitted.
 */
using Twaddle.Interface;

namespace Twaddle.UI.Controls
{
    public interface ISendDirectMessageFormHandler : IDependency
    {
        void Cancelled(BaseForm form);
        void Submitted(BaseForm form, IPendingDirectMessage pending);
    }
}
