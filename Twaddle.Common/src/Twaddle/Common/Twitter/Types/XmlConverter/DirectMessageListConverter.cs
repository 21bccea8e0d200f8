/*
 * Unwraps a deserialized DirectMessages container into its direct_message member, and reports
 * DirectMessages as the type it accepts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Twaddle.Interface.Twitter;

namespace Twaddle.Common.Twitter.Types.XmlConverter
{
    internal class DirectMessageListConverter : IXmlConverter
    {
        public object Convert(object input)
        {
            // Input of any other type makes this cast throw.
            DirectMessages typedInput = (DirectMessages)input;
            return typedInput.direct_message;
        }

        public Type ConcreteType
        {
            get
            {
                return typeof(DirectMessages);
            }
        }
    }
}
