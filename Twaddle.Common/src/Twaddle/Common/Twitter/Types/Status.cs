using System;
using System.Xml.Serialization;
using Twaddle.Interface.Twitter;

namespace Twaddle.Common.Twitter.Types
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false, ElementName="status")]
    public class Status : IStatus, IComparable<Interface.Twitter.IStatus>, IEquatable<Interface.Twitter.IStatus>
    {
        private System.DateTime created_atField;

        private long idField;

        private string textField;

        private string sourceField;

        private bool truncatedField;

        private long in_reply_to_status_idField;

        private long in_reply_to_user_idField;

        private bool favoritedField;

        private string in_reply_to_screen_nameField;

        private User userField;

        private Status retweetedField;

        private string geoField;
        
        private string coordinatesField;
        
        private string placeField;

        private bool fGeoParsed;
        private float? fLongitude;
        private float? fLatitude;

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string created_at
        {
            get
            {
                return this.created_atField.ToString("ddd MMM dd HH:mm:ss zzz yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
            set
            {
                this.created_atField = Conversion.ParseDateTime(value, DateTime.MinValue);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Type = typeof(long))]
        public long id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string text
        {
            get
            {
                return this.textField;
            }
            set
            {
                this.textField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string source
        {
            get
            {
                return this.sourceField;
            }
            set
            {
                this.sourceField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Type = typeof(bool))]
        public bool truncated
        {
            get
            {
                return this.truncatedField;
            }
            set
            {
                this.truncatedField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string in_reply_to_status_id
        {
            get
            {
                return this.in_reply_to_status_idField.ToString();
            }
            set
            {
                this.in_reply_to_status_idField = Conversion.ParseInt64(value, -1);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string in_reply_to_user_id
        {
            get
            {
                return this.in_reply_to_user_idField.ToString();
            }
            set
            {
                this.in_reply_to_user_idField = Conversion.ParseInt64(value, -1);
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified, Type = typeof(bool))]
        public bool favorited
        {
            get
            {
                return this.favoritedField;
            }
            set
            {
                this.favoritedField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string in_reply_to_screen_name
        {
            get
            {
                return this.in_reply_to_screen_nameField;
            }
            set
            {
                this.in_reply_to_screen_nameField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("user", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public User user
        {
            get
            {
                return this.userField;
            }
            set
            {
                this.userField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(ElementName="retweeted_status", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
        public Status RetweetedStatus
        {
            get
            {
                return this.retweetedField;
            }
            set
            {
                this.retweetedField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string geo
        {
            get
            {
                return this.geoField;
            }
            set
            {
                this.geoField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string coordinates
        {
            get
            {
                return this.coordinatesField;
            }
            set
            {
                this.coordinatesField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Form= System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string place
        {
            get
            {
                return this.placeField;
            }
            set
            {
                this.placeField = value;
            }
        }

        public Status() : base()
        {
            fGeoParsed = false;
        }

        public Status(IStatus other)
        {
            created_atField = other.CreatedAt;
            favoritedField = other.Favourited;
            idField = other.Id;
            in_reply_to_screen_nameField = other.InReplyToScreenName;
            in_reply_to_status_idField = other.InReplyToStatusId ?? -1;
            in_reply_to_user_idField = other.InReplyToUserId ?? -1;
            placeField = other.Place;
            retweetedField = other.RetweetedStatus == null ? null : new Status(other.RetweetedStatus);
            sourceField = other.Source;
            textField = other.Text;
            truncatedField = other.Truncated;
            userField = other.User == null ? null : new User(other.User);
            fLongitude = other.Longitude;
            fLatitude = other.Latitude;
            fGeoParsed = true;
        }

        public System.DateTime CreatedAt
        {
            get
            {
                return created_atField;
            }
            set
            {
                created_atField = value;
            }
        }

        public long InReplyToStatusId
        {
            get
            {
                return in_reply_to_status_idField;
            }
            set
            {
                in_reply_to_status_idField = value;
            }
        }

        public long InReplyToUserId
        {
            get
            {
                return in_reply_to_user_idField;
            }
            set
            {
                in_reply_to_user_idField = value;
            }
        }

        public long RetweetedStatusId
        {
            get
            {
                return RetweetedStatus==null ? -1 : RetweetedStatus.id;
            }
        }

        public bool IsRetweet
        {
            get
            {
                return RetweetedStatus != null;
            }
        }

        public void SetUser(User user)
        {
            userField = user;
        }

        public void SetUser(Twaddle.Interface.Twitter.IUser user)
        {
            if (null == user)
            {
                userField = null;
            }
            else
            {
                userField = new User(user);
            }
        }

        #region IStatus Members


        public long Id
        {
            get { return idField; }
        }

        public string Text
        {
            get { return textField; }
        }

        public string Source
        {
            get { return sourceField; }
        }

        public bool Truncated
        {
            get { return truncatedField; }
        }

        long? IStatus.InReplyToStatusId
        {
            get { return in_reply_to_status_idField == -1 ? null : (long?)in_reply_to_status_idField; }
        }

        long? IStatus.InReplyToUserId
        {
            get { return in_reply_to_user_idField == -1 ? null : (long?)in_reply_to_user_idField; }
        }

        public bool Favourited
        {
            get { return favoritedField; }
        }

        public string InReplyToScreenName
        {
            get { return in_reply_to_screen_nameField; }
        }

        public IUser User
        {
            get { return user; }
        }

        IStatus IStatus.RetweetedStatus
        {
            get { return RetweetedStatus; }
        }

        
        public float? Latitude
        {
            get
            {
                if (!fGeoParsed)
                    ParseGeo();
                return fLatitude;
            }
            set
            {
                fLatitude = value;
                fGeoParsed = true;
            }
        }

        public float? Longitude
        {
            get
            {
                if (!fGeoParsed)
                    ParseGeo();
                return fLongitude;
            }
            set
            {
                fLongitude = value;
                fGeoParsed = true;
            }
        }

        public string Place
        {
            get
            {
                return placeField;
            }
        }

        #endregion

        #region IComparable<IStatus> Members

        public int CompareTo(Interface.Twitter.IStatus other)
        {
            return Id.CompareTo(other.Id);
        }

        #endregion

        private void ParseGeo()
        {
            fGeoParsed = true;
            fLatitude = null;
            fLongitude = null;
            if (!string.IsNullOrEmpty(geoField) && geoField.IndexOf(' ') > -1)
            {
                var parts = geoField.Split(' ');

                fLatitude = float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
                fLongitude = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public bool Equals(IStatus other)
        {
            return Id.Equals(other.Id);
        }
    }
}
