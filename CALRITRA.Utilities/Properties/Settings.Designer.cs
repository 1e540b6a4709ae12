namespace CALRITRA.Utilities.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0" +
        ".0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/Activator.asmx")]
        public string CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Activator {
            get {
                return ((string)(this["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Activator"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/Desinstall.asmx")]
        public string CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Deactivator {
            get {
                return ((string)(this["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Deactivator"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/SWGetDate.asmx")]
        public string CALRITRA_Utilities_LicensingClient_Calritra_Utilities_SWGetDate_SWGetDate {
            get {
                return ((string)(this["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_SWGetDate_SWGetDate"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/ManageBusinessDataBaseRights.asmx")]
        public string CALRITRA_Utilities_LicensingClient_Calritra_Utilities_ManageBusinessDataBaseRights_ManageBusinessDataBaseRights {
            get {
                return ((string)(this["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_ManageBusinessDataBaseRights_ManageBusinessDataBaseRights"]));
            }
        }
    }
}
