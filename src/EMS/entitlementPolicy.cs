#pragma warning disable 1591

namespace EMS {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ComponentModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class entitlementPolicy {
        
        private entitlementPolicyRegistrationRequired registrationRequiredField;
        
        private entitlementPolicyRevocationAllowed revocationAllowedField;
        
        public entitlementPolicy() {
            this.registrationRequiredField = entitlementPolicyRegistrationRequired.NOT_REQUIRED;
            this.revocationAllowedField = entitlementPolicyRevocationAllowed.True;
        }

        [System.ComponentModel.DefaultValueAttribute(entitlementPolicyRegistrationRequired.NOT_REQUIRED)]
        public entitlementPolicyRegistrationRequired registrationRequired {
            get {
                return this.registrationRequiredField;
            }
            set {
                this.registrationRequiredField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(entitlementPolicyRevocationAllowed.True)]
        public entitlementPolicyRevocationAllowed revocationAllowed {
            get {
                return this.revocationAllowedField;
            }
            set {
                this.revocationAllowedField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum entitlementPolicyRegistrationRequired {
        
        /// <remarks/>
        NOT_REQUIRED,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum entitlementPolicyRevocationAllowed {
        
        /// <remarks/>
        True,
    }
}

#pragma warning restore 1591
