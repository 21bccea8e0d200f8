namespace Twaddle.Common.Twitter.Types {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false, ElementName="direct-messages")]
    public class DirectMessages {
        
        private DirectMessage[] direct_messageField;
        
        private string typeField;
        
        [System.Xml.Serialization.XmlElementAttribute("direct_message", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DirectMessage[] direct_message {
            get {
                return this.direct_messageField;
            }
            set {
                this.direct_messageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
    }
}
