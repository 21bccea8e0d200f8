/*
 * Unwraps a deserialized Users object into its user member, and reports Users as the concrete type
 * to deserialize before that conversion runs.
 */
using System;
using System.Xml.Serialization;

namespace Twaddle.Common.Twitter.Types.XmlConverter
{
    class UserWithStatusListConverter : IXmlConverter
    {
        #region IXmlConverter Members

        public object Convert(object input)
        {
            Users users = (Users)input;
            return users.user;
        }

        public Type ConcreteType
        {
            get { return typeof(Users); }
        }

        #endregion

    }
}
