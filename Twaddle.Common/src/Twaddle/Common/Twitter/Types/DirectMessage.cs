#pragma warning disable 1591

namespace Twaddle.Common.Twitter.Types {
    using System;
    using System.Xml.Serialization;
    using Twaddle.Interface.Twitter;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false, ElementName="direct_message")]
    public class DirectMessage : IDirectMessage, System.IComparable<IDirectMessage>, System.IEquatable<IDirectMessage> {
        
        private long idField;
        
        private long sender_idField;
        
        private string textField;
        
        private long recipient_idField;
        
        private System.DateTime created_atField;
        
        private User senderField;
        
        private User recipientField;
        
        public DirectMessage() {            
        }

        public DirectMessage(IDirectMessage input)
        {
            created_atField = input.CreatedAt;
            idField = input.Id;
            if (input.Recipient == null)
            {
                recipient_idField = -1;
                recipientField = null;
            }
            else
            {
                recipient_idField = input.Recipient.Id;
                recipientField = new User(input.Recipient);
            }
            if (input.Sender == null)
            {
                sender_idField = -1;
                senderField = null;
            }
            else
            {
                sender_idField = input.Sender.Id;
                senderField = new User(input.Sender);
            }
            textField = input.Text;
        }

        public DateTime CreatedAt {
            get {
                return this.created_atField;
            }
            set {
                this.created_atField = value;
            }
        }
        
        public long Id {
            get {
                return this.idField;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public IUser Sender {
            get {
                return this.senderField;
            }
            set {
                this.senderField = new User(value);
                this.sender_idField = value.Id;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public IUser Recipient {
            get {
                return this.recipientField;
            }
            set {
                this.recipientField = new User(value);
                this.recipient_idField = value.Id;
            }
        }
        
        public string Text {
            get {
                return this.textField;
            }
        }

        #region IComparable<IDirectMessage> Members

        public int CompareTo(IDirectMessage other)
        {
            return Id.CompareTo(other.Id);
        }

        #endregion

        #region IEquatable<IDirectMessage> Members

        public bool Equals(IDirectMessage other)
        {
            return Id.Equals(other.Id);
        }

        #endregion

        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Type=typeof(long))]
        public long id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Type=typeof(long))]
        public long sender_id {
            get {
                return this.sender_idField;
            }
            set {
                this.sender_idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string text {
            get {
                return this.textField;
            }
            set {
                this.textField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Type=typeof(long))]
        public long recipient_id {
            get {
                return this.recipient_idField;
            }
            set {
                this.recipient_idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string created_at {
            get {
                return this.created_atField.ToString("ddd MMM dd HH:mm:ss zzz yyyy");
            }
            set {
                this.created_atField = Conversion.ParseDateTime(value, System.DateTime.MinValue);
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("sender", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public User sender {
            get {
                return this.senderField;
            }
            set {
                this.senderField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("recipient", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public User recipient {
            get {
                return this.recipientField;
            }
            set {
                this.recipientField = value;
            }
        }
    }
}

#pragma warning restore 1591
