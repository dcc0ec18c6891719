/*
 * User-scoped settings kept across runs through ApplicationSettingsBase, whose storage is
 * delegated to ApplicationNameSettingsProvider. Each property reads and writes the base indexer
 * under its own name, so the string key must match the property name.
 */
using System.Collections.Generic;
using System.Configuration;
using Elvelio.NkmShared;

namespace Elvelio
{
    /// <summary>
    /// 起動をまたいで保持する設定（アプリケーション名フォルダ直下の user.config に記録する）
    /// </summary>
    [SettingsProvider(typeof(ApplicationNameSettingsProvider))]
    public class NicoKaraMakerSettings : ApplicationSettingsBase
    {
        /// <summary>ブースターを使う </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseBooster
        {
            get { return (bool)this["UseBooster"]; }
            set { this["UseBooster"] = value; }
        }

        /// <summary>色の指定方法 </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Rgb")]
        public ColorSpecifyType ColorSpecifyType
        {
            get { return (ColorSpecifyType)this["ColorSpecifyType"]; }
            set { this["ColorSpecifyType"] = value; }
        }

        /// <summary>自動区切り・自動スタイルの設定 </summary>
        [UserScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.Binary)]
        public SortedDictionary<string, string> AutoStyleSettings
        {
            get
            {
                // This setting has no default value, so on first use the getter stores an empty
                // dictionary and returns that same instance. Entries that callers add therefore go
                // into the setting value itself.
                if (this["AutoStyleSettings"] == null)
                {
                    this["AutoStyleSettings"] = new SortedDictionary<string, string>();
                }
                return (SortedDictionary<string, string>)this["AutoStyleSettings"];
            }
            set { this["AutoStyleSettings"] = value; }
        }
    }
}
