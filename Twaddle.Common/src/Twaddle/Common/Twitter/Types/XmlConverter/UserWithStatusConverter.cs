/*
 * Declares UserWithStatus as the concrete type and returns the input unchanged; Convert does no
 * cast or check, so any object passes through.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Twaddle.Interface.Twitter;

namespace Twaddle.Common.Twitter.Types.XmlConverter
{
    internal class UserWithStatusConverter : IXmlConverter
    {
        public object Convert(object input)
        {
            return input;
        }

        public Type ConcreteType
        {
            get
            {
                return typeof(UserWithStatus);
            }
        }
    }
}
