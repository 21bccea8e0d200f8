namespace Twaddle.Common.Twitter.Types
{
    using System;
    using Twaddle.Interface.Twitter;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false, ElementName="user")]
    public class User : IComparable<User>, IEquatable<User>, IUser, IComparable<IUser>, IEquatable<IUser>
    {
        
        private long idField;
        
        private string nameField;
        
        private string screen_nameField;
        
        private string locationField;
        
        private string descriptionField;
        
        private string profile_image_urlField;
        
        private string urlField;
        
        private bool protectedField;
        
        private int followers_countField;
        
        private string profile_background_colorField;
        
        private string profile_text_colorField;
        
        private string profile_link_colorField;
        
        private string profile_sidebar_fill_colorField;
        
        private string profile_sidebar_border_colorField;
        
        private int friends_countField;
        
        private DateTime created_atField;
        
        private int favourites_countField;
        
        private int utc_offsetField;
        
        private string time_zoneField;
        
        private string profile_background_image_urlField;
        
        private string profile_background_tileField;
        
        private int statuses_countField;
        
        private bool notificationsField;
        
        private bool followingField;
        
        private bool geo_enabledField;
        
        private bool verifiedField;
        
        private string langField;
        
        private bool contributors_enabledField;
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Type=typeof(long))]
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
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string screen_name
        {
            get
            {
                return this.screen_nameField;
            }
            set
            {
                this.screen_nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string location
        {
            get
            {
                return this.locationField;
            }
            set
            {
                this.locationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string profile_image_url
        {
            get
            {
                return this.profile_image_urlField;
            }
            set
            {
                this.profile_image_urlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string url
        {
            get
            {
                return this.urlField;
            }
            set
            {
                this.urlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Type=typeof(bool))]
        public bool @protected
        {
            get
            {
                return this.protectedField;
            }
            set
            {
                this.protectedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Type=typeof(int))]
        public int followers_count
        {
            get
            {
                return this.followers_countField;
            }
            set
            {
                this.followers_countField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string profile_background_color
        {
            get
            {
                return this.profile_background_colorField;
            }
            set
            {
                this.profile_background_colorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string profile_text_color
        {
            get
            {
                return this.profile_text_colorField;
            }
            set
            {
                this.profile_text_colorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string profile_link_color
        {
            get
            {
                return this.profile_link_colorField;
            }
            set
            {
                this.profile_link_colorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string profile_sidebar_fill_color
        {
            get
            {
                return this.profile_sidebar_fill_colorField;
            }
            set
            {
                this.profile_sidebar_fill_colorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string profile_sidebar_border_color
        {
            get
            {
                return this.profile_sidebar_border_colorField;
            }
            set
            {
                this.profile_sidebar_border_colorField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Type=typeof(int))]
        public int friends_count
        {
            get
            {
                return this.friends_countField;
            }
            set
            {
                this.friends_countField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string created_at
        {
            get
            {
                return this.created_atField.ToString("ddd MMM dd HH:mm:ss zzz yyyy");
            }
            set
            {
                this.created_atField = Conversion.ParseDateTime(value, DateTime.Now);
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, Type=typeof(int))]
        public int favourites_count
        {
            get
            {
                return this.favourites_countField;
            }
            set
            {
                this.favourites_countField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string utc_offset
        {
            get
            {
                return this.utc_offsetField.ToString();
            }
            set
            {
                this.utc_offsetField = Conversion.ParseInt(value, 0);
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string time_zone
        {
            get
            {
                return this.time_zoneField;
            }
            set
            {
                this.time_zoneField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string profile_background_image_url
        {
            get
            {
                return this.profile_background_image_urlField;
            }
            set
            {
                this.profile_background_image_urlField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string profile_background_tile
        {
            get
            {
                return this.profile_background_tileField;
            }
            set
            {
                this.profile_background_tileField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string statuses_count
        {
            get
            {
                return this.statuses_countField.ToString();
            }
            set
            {
                this.statuses_countField = Conversion.ParseInt(value, -1);
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string notifications
        {
            get
            {
                return this.notificationsField.ToString();
            }
            set
            {
                this.notificationsField = Conversion.ParseBool(value, false);
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string following
        {
            get
            {
                return this.followingField.ToString();
            }
            set
            {
                this.followingField = Conversion.ParseBool(value, false);
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string geo_enabled
        {
            get
            {
                return this.geo_enabledField.ToString();
            }
            set
            {
                this.geo_enabledField = Conversion.ParseBool(value, false);
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string verified
        {
            get
            {
                return this.verifiedField.ToString();
            }
            set
            {
                this.verifiedField = Conversion.ParseBool(value, false);
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string lang
        {
            get
            {
                return this.langField;
            }
            set
            {
                this.langField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string contributors_enabled
        {
            get
            {
                return this.contributors_enabledField.ToString();
            }
            set
            {
                this.contributors_enabledField = Conversion.ParseBool(value, false);
            }
        }
        
        public User() { }
        public User(Twaddle.Interface.Twitter.IUser other)
        {
            contributors_enabledField = other.ContributorsEnabled;
            created_atField = other.CreatedAt;
            descriptionField = other.Description;
            favourites_countField = other.Favourites;
            followers_countField = other.Followers;
            followingField = other.Following;
            friends_countField = other.Friends;
            geo_enabledField = other.GeoEnabled;
            idField = other.Id;
            langField = other.Language;
            locationField = other.Location;
            nameField = other.Name;
            notificationsField = other.Notifications;
            profile_image_urlField = other.ProfileImageURL == null ? null : other.ProfileImageURL.ToString();
            protectedField = other.Protected;
            screen_nameField = other.ScreenName;
            statuses_countField = other.StatusCount;
            urlField = other.Uri == null ? null : other.Uri.ToString();
            utc_offsetField=other.UTCOffset;
            verifiedField=other.Verified;
        }

        public DateTime CreatedAt
        {
            get
            {
                return this.created_atField;
            }
            set
            {
                this.created_atField = value;
            }
        }

        public bool Following
        {
            get
            {
                return this.followingField;
            }
            set
            {
                this.followingField = value;
            }
        }

        public bool Notifications
        {
            get
            {
                return this.notificationsField;
            }
            set
            {
                this.notificationsField = value;
            }
        }

        public int UTCOffset
        {
            get
            {
                return this.utc_offsetField;
            }
            set
            {
                this.utc_offsetField = value;
            }
        }

        public int StatusCount
        {
            get
            {
                return this.statuses_countField;
            }
            set
            {
                this.statuses_countField = value;
            }
        }

        public bool GeoEnabled
        {
            get
            {
                return this.geo_enabledField;
            }
            set
            {
                this.geo_enabledField = value;
            }
        }

        public bool Verified
        {
            get
            {
                return this.verifiedField;
            }
            set
            {
                this.verifiedField = value;
            }
        }

        public bool ContributorsEnabled
        {
            get
            {
                return this.contributors_enabledField;
            }
            set
            {
                this.contributors_enabledField = value;
            }
        }

        public int CompareTo(User other)
        {
            return id.CompareTo(other.id);
        }

        public bool Equals(User other)
        {
            return id == other.id;
        }

        #region IUser Members

        public long Id
        {
            get { return idField; }
        }

        public string Name
        {
            get { return nameField; }
        }

        public string ScreenName
        {
            get { return screen_nameField; }
        }

        public string Location
        {
            get { return locationField; }
        }

        public string Description
        {
            get { return descriptionField; }
        }

        public Uri ProfileImageURL
        {
            get 
            {
                Uri retVal = null;
                if (!string.IsNullOrEmpty(profile_image_urlField))
                {
                    Uri.TryCreate(profile_image_urlField, UriKind.RelativeOrAbsolute, out retVal);
                }
                return retVal;
            }
        }

        public Uri Uri
        {
            get
            {
                Uri retVal = null;
                if (!string.IsNullOrEmpty(urlField))
                {
                    Uri.TryCreate(urlField, UriKind.RelativeOrAbsolute, out retVal);
                }
                return retVal;
            }
        }

        public bool Protected
        {
            get { return protectedField; }
        }

        public int Followers
        {
            get { return followers_countField; }
        }

        public int Friends
        {
            get { return friends_countField; }
        }

        public int Favourites
        {
            get { return favourites_countField; }
        }

        public string Language
        {
            get { return langField; }
        }

        #endregion
        #region IComparable<IUser> Members

        public int CompareTo(IUser other)
        {
            return this.Id.CompareTo(other.Id);
        }

        #endregion

        #region IEquatable<IUser> Members

        public bool Equals(IUser other)
        {
            return this.Id.Equals(other.Id);
        }

        #endregion

    }
}
