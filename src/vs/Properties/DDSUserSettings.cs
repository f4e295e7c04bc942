/*
 * Typed per-user application settings built on ApplicationSettingsBase. Each property reads or
 * writes the store entry whose name matches the string in its indexer, casting it to the
 * property's type. When nothing is stored, the value in the property's DefaultSettingValue
 * attribute is used. Default is a single shared instance wrapped for synchronized access, so every
 * caller sees the same values. Changes live in memory until Save is called on that instance.
 */
namespace vs.Properties {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class DDSUserSettings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the new instance so that calls from several threads are serialized on
        /// it.
        /// </summary>
        private static DDSUserSettings defaultInstance = ((DDSUserSettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new DDSUserSettings())));
        
        public static DDSUserSettings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public int dbnumber {
            get {
                return ((int)(this["dbnumber"]));
            }
            set {
                this["dbnumber"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.9")]
        public float FDRThrehold {
            get {
                return ((float)(this["FDRThrehold"]));
            }
            set {
                this["FDRThrehold"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string EnterDoorPort {
            get {
                return ((string)(this["EnterDoorPort"]));
            }
            set {
                this["EnterDoorPort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ExitDoorPort {
            get {
                return ((string)(this["ExitDoorPort"]));
            }
            set {
                this["ExitDoorPort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int ClearAfterSec {
            get {
                return ((int)(this["ClearAfterSec"]));
            }
            set {
                this["ClearAfterSec"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LEDPort {
            get {
                return ((string)(this["LEDPort"]));
            }
            set {
                this["LEDPort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ESDEnterPort {
            get {
                return ((string)(this["ESDEnterPort"]));
            }
            set {
                this["ESDEnterPort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ESDExitPort {
            get {
                return ((string)(this["ESDExitPort"]));
            }
            set {
                this["ESDExitPort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int IsFDREnabled {
            get {
                return ((int)(this["IsFDREnabled"]));
            }
            set {
                this["IsFDREnabled"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CardFreqMode {
            get {
                return ((string)(this["CardFreqMode"]));
            }
            set {
                this["CardFreqMode"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public string CardReaderEnterPort {
            get {
                return ((string)(this["CardReaderEnterPort"]));
            }
            set {
                this["CardReaderEnterPort"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public uint CardReaderBaudRate {
            get {
                return ((uint)(this["CardReaderBaudRate"]));
            }
            set {
                this["CardReaderBaudRate"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("A0 01 01 A2")]
        public string LEDOpenCommand {
            get {
                return ((string)(this["LEDOpenCommand"]));
            }
            set {
                this["LEDOpenCommand"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("A0 01 00 A1")]
        public string LEDCloseCommand {
            get {
                return ((string)(this["LEDCloseCommand"]));
            }
            set {
                this["LEDCloseCommand"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public string CardReaderExitPort {
            get {
                return ((string)(this["CardReaderExitPort"]));
            }
            set {
                this["CardReaderExitPort"] = value;
            }
        }
    }
}
