/*
 * Unwraps a deserialised Statuses envelope into its status array; ConcreteType tells the caller
 * which envelope type to deserialise into.
 */
namespace Twaddle.Common.Twitter.Types.XmlConverter
{
    using System;
    using Twaddle.Interface.Twitter;

    internal class StatusListConverter : IXmlConverter
    {
        #region IXmlConverter Members

        public object Convert(object input)
        {
            Statuses statuses = (Statuses)input;
            return statuses.status;
        }

        public Type ConcreteType { get { return typeof(Statuses); }}

        #endregion

    }
}
