/*
 * Gives form controls icons, scale info and refresh toggling, plus the handlers for the post and
 * direct message forms.
 */
using Twaddle.Common.UI;
using Twaddle.Interface;

namespace Twaddle.UI.Controls
{
    public interface ITwaddleFormControlHost : IIconRepository, IGuiScaleInfo, IDependency
    {
        void EnableRefresh(IFormControl control, bool enable);

        IPostFormHandler PostFormHandler { get; }
        ISendDirectMessageFormHandler SendDirectMessageHandler { get; }
    }
}
