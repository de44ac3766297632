#pragma warning disable 1591

namespace EMS {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class productFeatureLicenseModelAttribute {
        
        private string actionField;
        
        private string attrValueField;
        
        private int isvPermissionField;
        
        private lmAttribute licenseModelAttributeField;
        
        private int prdftrlmAttrIdField;
        
        private bool sAOTField;

        public string action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
        
        public string attrValue {
            get {
                return this.attrValueField;
            }
            set {
                this.attrValueField = value;
            }
        }
        
        public int isvPermission {
            get {
                return this.isvPermissionField;
            }
            set {
                this.isvPermissionField = value;
            }
        }
        
        public lmAttribute licenseModelAttribute {
            get {
                return this.licenseModelAttributeField;
            }
            set {
                this.licenseModelAttributeField = value;
            }
        }
        
        public int prdftrlmAttrId {
            get {
                return this.prdftrlmAttrIdField;
            }
            set {
                this.prdftrlmAttrIdField = value;
            }
        }
        
        public bool SAOT {
            get {
                return this.sAOTField;
            }
            set {
                this.sAOTField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class lmAttribute {
    }
}

#pragma warning restore 1591
