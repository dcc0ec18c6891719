/*
 * Base for add-ons whose virtual hooks do nothing by default: Adjust reports no error, CheckInput
 * accepts, and no settings panel is created. Subclasses override these and read their options
 * through the AutoStyleSetting overloads, which look keys up in a string dictionary and write
 * defaults back into it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Elvelio.NkmShared
{
    public class LineAddOn
    {
        public string ID { get; protected set; }
        public string Name { get; protected set; }
        public string Description { get; protected set; }
        public SortedDictionary<string, string> AutoStyleSettings { get; private set; }
        
        public LineAddOn(SortedDictionary<string, string> oAutoStyleSettings)
        {
            // The dictionary is kept by reference, not copied, so defaults written back by
            // AutoStyleSetting show up in the caller's dictionary.
            this.AutoStyleSettings = oAutoStyleSettings;
        }

        public virtual void Adjust(ProjectSettings oProjectSettings, out string oErrMessage)
        {
            // An empty message means no error.
            oErrMessage = String.Empty;
        }

        public virtual DialogResult CheckInput()
        {
            return DialogResult.OK;
        }

        public virtual Panel CreateSettingsPanel()
        {
            return null;
        }

        public virtual void UpdateComponents()
        {
            // Do Nothing.
        }

        protected Int32 AutoStyleSetting(string oKey, int oDefault)
        {
            int result;

            if (this.AutoStyleSettings.ContainsKey(oKey))
            {
                // Example: a stored "abc" with default 5 is overwritten with "5" and 5 is
                // returned, while a stored "12" returns 12 and is left untouched.
                if (!int.TryParse(this.AutoStyleSettings[oKey], out result))
                {
                    this.AutoStyleSettings[oKey] = oDefault.ToString();
                    result = oDefault;
                }
            }
            else
            {
                this.AutoStyleSettings[oKey] = oDefault.ToString();
                result = oDefault;
            }

            return result;
        }

        protected string AutoStyleSetting(string oKey, string oDefault)
        {
            string result;

            if (this.AutoStyleSettings.ContainsKey(oKey))
            {
                // Any stored string, even an empty one, is returned as is; only a missing key
                // falls back to the default.
                result = this.AutoStyleSettings[oKey];
            }
            else
            {
                this.AutoStyleSettings[oKey] = oDefault;
                result = oDefault;
            }

            return result;
        }
    }
}
