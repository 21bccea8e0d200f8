/*
 * Convert hands its input back unchanged, and ConcreteType names Status as the type this converter
 * deals with.
 */
using System;
using Twaddle.Interface.Twitter;

namespace Twaddle.Common.Twitter.Types.XmlConverter
{
    class StatusConverter : IXmlConverter
    {
        #region IXmlConverter Members

        public object Convert(object input)
        {
            return input;
        }

        public Type ConcreteType
        {
            get
            {
                return typeof(Status);
            }
        }

        #endregion

    }
}
