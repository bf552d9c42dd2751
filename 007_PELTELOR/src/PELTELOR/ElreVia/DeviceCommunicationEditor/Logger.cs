namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Security.Cryptography;
    using System.Xml.Serialization;
    using System.Diagnostics.CodeAnalysis;

    using PELTELOR.ElreVia;
    using PELTELOR.ElreVia.Controls;
    using PELTELOR.ElreVia.Utilities;
    using PELTELOR.ElreVia.DeviceObject;

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class LoggerEntries {

        private LoggerEntriesLogger loggerField;

        /// <remarks/>
        public LoggerEntriesLogger Logger {
            get {
                return this.loggerField;
            }
            set {
                this.loggerField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    public class LoggerEntriesLogger {

        private LoggerEntriesLoggerEntry[] entryField;

        private string nameField;

        /// <remarks/>
        [XmlElementAttribute("Entry")]
        public LoggerEntriesLoggerEntry[] Entry {
            get {
                return this.entryField;
            }
            set {
                this.entryField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }

    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    public class LoggerEntriesLoggerEntry {

        private string severityField;

        private string componentField;

        private string userField;

        private string timestampField;

        private string valueField;

        private string infoIdField;

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string severity {
            get {
                return this.severityField;
            }
            set {
                this.severityField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string component {
            get {
                return this.componentField;
            }
            set {
                this.componentField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string user {
            get {
                return this.userField;
            }
            set {
                this.userField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string timestamp {
            get {
                return this.timestampField;
            }
            set {
                this.timestampField = value;
            }
        }

        /// <remarks/>
        [XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string infoId {
            get {
                return this.infoIdField;
            }
            set {
                this.infoIdField = value;
            }
        }
    }
}
