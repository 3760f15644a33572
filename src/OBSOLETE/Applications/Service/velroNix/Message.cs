using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Xml.Serialization;

namespace velroNix
{

[GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
[SerializableAttribute()]
[DebuggerStepThroughAttribute()]
[DesignerCategoryAttribute("code")]
[XmlTypeAttribute(Namespace="http://schema.bank.example/FileStore")]
public class Message {
    
    private MessageSeverity severityField;
    
    private string codeField;
    
    private string valueField;
    
    [XmlAttributeAttribute()]
    public MessageSeverity Severity {
        get {
            return this.severityField;
        }
        set {
            this.severityField = value;
        }
    }
    
    [XmlAttributeAttribute()]
    public string Code {
        get {
            return this.codeField;
        }
        set {
            this.codeField = value;
        }
    }
    
    [XmlTextAttribute()]
    public string Value {
        get {
            return this.valueField;
        }
        set {
            this.valueField = value;
        }
    }
}
}
