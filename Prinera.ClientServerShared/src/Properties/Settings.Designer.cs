namespace Prinera.ClientServerShared.Properties {
    
using System.Configuration;

    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{0}/PrineraMediaTransferService/Service.svc")]
        public string MediaTransferServiceAddressSOAP {

            get {

                return ((string)(this["MediaTransferServiceAddressSOAP"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("500")]
        public int MessageQueueDefaultSizeLimit {
            get {
                return ((int)(this["MessageQueueDefaultSizeLimit"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int MessageQueueDefaultMaxDeliveryAttempts {
            get {
                return ((int)(this["MessageQueueDefaultMaxDeliveryAttempts"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("300000")]
        public int MessageQueueDequeueingInvervalMillisec {
            get {
                return ((int)(this["MessageQueueDequeueingInvervalMillisec"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{0}/ClientDiagnosticService/Service.svc")]
        public string ClientDiagnosticsServiceAddressSOAP {
            get {
                return ((string)(this["ClientDiagnosticsServiceAddressSOAP"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{0}/ClientAuthenticationService/Service.svc")]
        public string ClientAuthenticationServiceAddressSOAP {
            get {
                return ((string)(this["ClientAuthenticationServiceAddressSOAP"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{0}/PrineraMediaMetaDataService/Service.svc")]
        public string MediaMetadataServiceAddressSOAP {
            get {
                return ((string)(this["MediaMetadataServiceAddressSOAP"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("mediaportal.example/")]
        public string WebsiteDomainProduction {
            get {
                return ((string)(this["WebsiteDomainProduction"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("mediaportal.example/WS")]
        public string WebServiceDomainProduction {
            get {
                return ((string)(this["WebServiceDomainProduction"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("stage.mediaportal.example/")]
        public string WebsiteDomainStaging {
            get {
                return ((string)(this["WebsiteDomainStaging"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("stage.mediaportal.example/ws")]
        public string WebServiceDomainStaging {
            get {
                return ((string)(this["WebServiceDomainStaging"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("dev.mediaportal.example/ws")]
        public string WebServiceDomainDevelopment {
            get {
                return ((string)(this["WebServiceDomainDevelopment"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{0}/PrineraMediaTransferServiceREST/Service.svc")]
        public string MediaTransferServiceAddressREST {
            get {
                return ((string)(this["MediaTransferServiceAddressREST"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{0}/ClientDiagnosticService/Service.svc")]
        public string ClientDiagnosticsServiceAddressREST {
            get {
                return ((string)(this["ClientDiagnosticsServiceAddressREST"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{0}/ClientAuthenticationService/Service.svc/REST/")]
        public string ClientAuthenticationServiceAddressREST {
            get {
                return ((string)(this["ClientAuthenticationServiceAddressREST"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{0}/PrineraMediaMetaDataService/Service.svc/REST/")]
        public string MediaMetadataServiceAddressREST {
            get {
                return ((string)(this["MediaMetadataServiceAddressREST"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ClientUpdatesServiceAddressSOAP {
            get {
                return ((string)(this["ClientUpdatesServiceAddressSOAP"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{0}/ClientUpdateService/Service.svc")]
        public string ClientUpdatesServiceAddressREST {
            get {
                return ((string)(this["ClientUpdatesServiceAddressREST"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{0}/PrineraProductService/Service.svc")]
        public string ProductServiceAddressSOAP {
            get {
                return ((string)(this["ProductServiceAddressSOAP"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("{0}/PrineraProductService/Service.svc/REST")]
        public string ProductServiceAddressREST {
            get {
                return ((string)(this["ProductServiceAddressREST"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("dev.mediaportal.example/")]
        public string WebsiteDomainDevelopment {
            get {
                return ((string)(this["WebsiteDomainDevelopment"]));
            }
        }
    }
}
