#pragma warning disable 1591

namespace EMS {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class entitlementItem {
        
        private System.DateTime startDateField;
        
        private bool startDateFieldSpecified;
        
        private System.DateTime endDateField;
        
        private bool endDateFieldSpecified;
        
        private string numProductKeysField;
        
        private string numActivationPerProductKeyField;
        
        private entitlementItemPriority priorityField;
        
        private bool priorityFieldSpecified;
        
        private string vendorIdField;
        
        private string enforcementIdField;
        
        private entitlementItemLineItemType lineItemTypeField;
        
        private itemProduct[] itemProductField;
        
        private activationAttribute[] activationAttributeField;
        
        private string[] protectionKeyIdField;
        
        private string[] productKeyIdField;
        public entitlementItem() {
            this.itemProduct = new itemProduct[1];
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime startDate {
            get {
                return this.startDateField;
            }
            set {
                this.startDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool startDateSpecified {
            get {
                return this.startDateFieldSpecified;
            }
            set {
                this.startDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime endDate {
            get {
                return this.endDateField;
            }
            set {
                this.endDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool endDateSpecified {
            get {
                return this.endDateFieldSpecified;
            }
            set {
                this.endDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string numProductKeys {
            get {
                return this.numProductKeysField;
            }
            set {
                this.numProductKeysField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string numActivationPerProductKey {
            get {
                return this.numActivationPerProductKeyField;
            }
            set {
                this.numActivationPerProductKeyField = value;
            }
        }
        
        public entitlementItemPriority priority {
            get {
                return this.priorityField;
            }
            set {
                this.priorityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool prioritySpecified {
            get {
                return this.priorityFieldSpecified;
            }
            set {
                this.priorityFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string vendorId {
            get {
                return this.vendorIdField;
            }
            set {
                this.vendorIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string enforcementId {
            get {
                return this.enforcementIdField;
            }
            set {
                this.enforcementIdField = value;
            }
        }
        
        public entitlementItemLineItemType lineItemType {
            get {
                return this.lineItemTypeField;
            }
            set {
                this.lineItemTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("itemProduct")]
        public itemProduct[] itemProduct {
            get {
                return this.itemProductField;
            }
            set {
                this.itemProductField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("activationAttribute")]
        public activationAttribute[] activationAttribute {
            get {
                return this.activationAttributeField;
            }
            set {
                this.activationAttributeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("protectionKeyId")]
        public string[] protectionKeyId {
            get {
                return this.protectionKeyIdField;
            }
            set {
                this.protectionKeyIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("productKeyId")]
        public string[] productKeyId {
            get {
                return this.productKeyIdField;
            }
            set {
                this.productKeyIdField = value;
            }
        }
    }


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class entitlement {
        
        private string startDateField;
        
        private string startDateFieldS;
        
        private string endDateField;
        
        private string endDateFieldS;
        
        private System.DateTime createDateField;
        
        private bool createDateFieldSpecified;
        
        private System.DateTime commitDateField;
        
        private bool commitDateFieldSpecified;
        
        private bool enabledField;
        
        private bool enabledFieldSpecified;
        
        private entitlementEntState entStateField;
        
        private entitlementAction actionField;
        
        private bool isTestField;
        
        private bool isTestFieldSpecified;
        
        private string customerIdField;
        
        private string customerEmailField;
        
        private entitlementPolicy policyField;
        
        private string refId1Field;
        
        private string refId2Field;
        
        private string descriptionField;
        
        private string partnerIdField;
        
        private string partnerEmailField;
        
        private entitlementItem[] entitlementItemField;
        

        public entitlement() {
            this.entStateField = entitlementEntState.DRAFT;
            this.actionField = entitlementAction.SAVE;
            this.policyField = new entitlementPolicy();
            this.entitlementItem = new entitlementItem[1];
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string startDate {
            get {
                return this.startDateField;
            }
            set {
                this.startDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string startDateS {
            get {
                return this.startDateFieldS;
            }
            set {
                this.startDateFieldS = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string endDate {
            get {
                return this.endDateField;
            }
            set {
                this.endDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute()]
        public string endDateS {
            get {
                return this.endDateFieldS;
            }
            set {
                this.endDateFieldS = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime createDate {
            get {
                return this.createDateField;
            }
            set {
                this.createDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool createDateSpecified {
            get {
                return this.createDateFieldSpecified;
            }
            set {
                this.createDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime commitDate {
            get {
                return this.commitDateField;
            }
            set {
                this.commitDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool commitDateSpecified {
            get {
                return this.commitDateFieldSpecified;
            }
            set {
                this.commitDateFieldSpecified = value;
            }
        }
        
        public bool enabled {
            get {
                return this.enabledField;
            }
            set {
                this.enabledField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool enabledSpecified {
            get {
                return this.enabledFieldSpecified;
            }
            set {
                this.enabledFieldSpecified = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(entitlementEntState.DRAFT)]
        public entitlementEntState entState {
            get {
                return this.entStateField;
            }
            set {
                this.entStateField = value;
            }
        }
        
        [System.ComponentModel.DefaultValueAttribute(entitlementAction.SAVE)]
        public entitlementAction action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }
        
        public bool isTest {
            get {
                return this.isTestField;
            }
            set {
                this.isTestField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool isTestSpecified {
            get {
                return this.isTestFieldSpecified;
            }
            set {
                this.isTestFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string customerId {
            get {
                return this.customerIdField;
            }
            set {
                this.customerIdField = value;
            }
        }
        
        public string customerEmail {
            get {
                return this.customerEmailField;
            }
            set {
                this.customerEmailField = value;
            }
        }
        
        public entitlementPolicy policy {
            get {
                return this.policyField;
            }
            set {
                this.policyField = value;
            }
        }
        
        public string refId1 {
            get {
                return this.refId1Field;
            }
            set {
                this.refId1Field = value;
            }
        }
        
        public string refId2 {
            get {
                return this.refId2Field;
            }
            set {
                this.refId2Field = value;
            }
        }
        
        public string description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string partnerId {
            get {
                return this.partnerIdField;
            }
            set {
                this.partnerIdField = value;
            }
        }
        
        public string partnerEmail {
            get {
                return this.partnerEmailField;
            }
            set {
                this.partnerEmailField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("entitlementItem", IsNullable=true)]
        public entitlementItem[] entitlementItem {
            get {
                return this.entitlementItemField;
            }
            set {
                this.entitlementItemField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum entitlementItemPriority {
        
        /// <remarks/>
        NORMAL,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum entitlementItemLineItemType {
        
        /// <remarks/>
        PRODUCT,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum entitlementEntState {
        
        /// <remarks/>
        DRAFT,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum entitlementAction {
        
        /// <remarks/>
        SAVE,
    }
}
#pragma warning restore 1591
