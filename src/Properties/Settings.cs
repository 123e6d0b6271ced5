/*
 * Declares the add-in's per-user settings with their defaults, behind one synchronized Default
 * instance that the forms, the API client and Startup all read. Each property reads or writes its
 * value by its own name through the ApplicationSettingsBase indexer, so a renamed property must
 * keep that string in step.
 */
using System.Configuration;

namespace BellaRex.Properties
{
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reads and writes from the UI thread and from
        /// other threads are serialized.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default { get { return defaultInstance; } }

        /// <summary>
        /// Mono's settings provider saves a setting that still holds its default as empty; setting
        /// each one to its value first keeps the default.
        /// </summary>
        public override void Save()
        {
            // Assigning a value to itself marks it as explicitly set, so the provider writes it
            // out instead of treating it as untouched.
            foreach (SettingsProperty property in Properties)
                this[property.Name] = this[property.Name];
            base.Save();
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string skyAreaCode { get { return (string)this["skyAreaCode"]; } set { this["skyAreaCode"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string skyDomain { get { return (string)this["skyDomain"]; } set { this["skyDomain"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string skyUser { get { return (string)this["skyUser"]; } set { this["skyUser"] = value; } }

        /// <summary>
        /// Client sends this as a Bearer header whenever it is non-empty, and the tests clear it
        /// before logging in.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string skyToken { get { return (string)this["skyToken"]; } set { this["skyToken"] = value; } }

        [UserScopedSetting, DefaultSettingValue("11")]
        public string skyDefaultDialLength { get { return (string)this["skyDefaultDialLength"]; } set { this["skyDefaultDialLength"] = value; } }

        [UserScopedSetting, DefaultSettingValue("011")]
        public string skyInternatioanlPrefix { get { return (string)this["skyInternatioanlPrefix"]; } set { this["skyInternatioanlPrefix"] = value; } }

        [UserScopedSetting, DefaultSettingValue("1")]
        public string skyCountryCode { get { return (string)this["skyCountryCode"]; } set { this["skyCountryCode"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string skyPassword { get { return (string)this["skyPassword"]; } set { this["skyPassword"] = value; } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string skyUsername { get { return (string)this["skyUsername"]; } set { this["skyUsername"] = value; } }

        /// <summary>
        /// Boolean defaults are given as the string "True", which the settings system converts to
        /// bool when the value is first read.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool skyEnableContact { get { return (bool)this["skyEnableContact"]; } set { this["skyEnableContact"] = value; } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool skyEnableInbox { get { return (bool)this["skyEnableInbox"]; } set { this["skyEnableInbox"] = value; } }

        /// <summary>
        /// ThisAddIn.Startup copies this into Log.Enabled, so a change made later does not affect a
        /// running Log.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool skyEnableLog { get { return (bool)this["skyEnableLog"]; } set { this["skyEnableLog"] = value; } }

        /// <summary>
        /// NumberForm makes its number box read-only when this is false.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool skyEnableCallEdit { get { return (bool)this["skyEnableCallEdit"]; } set { this["skyEnableCallEdit"] = value; } }

        [UserScopedSetting, DefaultSettingValue("http://localhost:8088/")]
        public string skyApiUrl { get { return (string)this["skyApiUrl"]; } set { this["skyApiUrl"] = value; } }
    }
}
