/*
 * Direct message converter that returns its input unchanged and reports DirectMessage as its
 * concrete type.
 */
namespace Twaddle.Common.Twitter.Types.XmlConverter
{
    using System;
    
    internal class DirectMessageConverter : IXmlConverter
    {
        public object Convert(object input)
        {
            return input;
        }

        public Type ConcreteType
        {
            get 
            { 
                return typeof(DirectMessage);
            }
        }
    }
}
