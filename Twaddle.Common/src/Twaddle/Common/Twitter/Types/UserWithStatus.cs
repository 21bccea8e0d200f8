namespace Twaddle.Common.Twitter.Types
{
    using System;
    using Twaddle.Interface.Twitter;
    
    /// <summary>
    /// A user together with the latest post, which the service nests as a status element without
    /// its own user: the post's user is this one.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false, ElementName="user")]
    public class UserWithStatus : User, IUserWithStatus
    {
        private Status statusField;

        public UserWithStatus() { }

        public UserWithStatus(IUser user) : base(user) { }

        [System.Xml.Serialization.XmlElementAttribute("status", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public Status status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
                if (value != null)
                {
                    value.SetUser(this);
                }
            }
        }

        public void SetStatus(IStatus status)
        {
            this.status = status == null ? null : new Status(status);
        }

        #region IUserWithStatus Members

        IStatus IUserWithStatus.Status
        {
            get { return statusField; }
        }

        public int CompareTo(IUserWithStatus other)
        {
            return this.Id.CompareTo(other.Id);
        }

        public bool Equals(IUserWithStatus other)
        {
            return this.Id.Equals(other.Id);
        }

        #endregion
    }
}
