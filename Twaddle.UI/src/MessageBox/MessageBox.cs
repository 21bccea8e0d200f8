/*
 * Shows a modal form with a title, text and caller-supplied buttons, and returns the id of the
 * button that closed it. The nested builder lets the dependency resolver create instances, each
 * keeping the resolver for its UI-thread and form lookups.
 */
using System;
using Twaddle.Interface;
using Twaddle.UI.MiniDI;

namespace Twaddle.UI.MessageBox
{
    public class MessageBox : IMessageBox
    {
        private IDependencyResolver fResolver;

        public MessageBox(IDependencyResolver resolver)
        {
            fResolver = resolver;
        }

        public string Show(string title, string content, params IMessageBoxButton[] buttons)
        {
            // Show returns string.Empty unless the delegate has run and set buttonPressed by the
            // time Execute returns.
            string buttonPressed = string.Empty;
            // Plugins ask from command callbacks; the box is made and shown on the UI thread.
            fResolver.Resolve<IUIThread>().Execute(new AnonymousDelegate(() =>
            {
            using (Form form = new Form(fResolver, this, title, content, buttons))
            {
                form.ShowDialog();

                buttonPressed = form.ClosingButtonId;
            }
            }));

            return buttonPressed;
        }

        #region IDisposable Members

        /// <summary>
        /// Holds no resources of its own; the form is disposed inside Show.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        public static IDependencyBuilder<IMessageBox> Builder()
        {
            return new MessageBoxBuilder();
        }

        class MessageBoxBuilder : IDependencyBuilder<IMessageBox>
        {
            #region IDependencyBuilder<IMessageBox> Members

            public IMessageBox Build(IDependencyResolver resolver, string name)
            {
                return new MessageBox(resolver);
            }

            #endregion
        }
    }
}
