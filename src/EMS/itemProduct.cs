#pragma warning disable 1591

namespace EMS {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class itemProduct {
        
        private string productIdField;
        
        private product productField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string productId {
            get {
                return this.productIdField;
            }
            set {
                this.productIdField = value;
            }
        }
        
        public product product {
            get {
                return this.productField;
            }
            set {
                this.productField = value;
            }
        }
        
        public itemProduct() {
            
        }
        
        public itemProduct(string productId) {
            this.productId = productId;
        }
        
        public itemProduct(string productId, product product) {
            this.productId = productId;
            this.product = product;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class product {
    }
}

#pragma warning restore 1591
