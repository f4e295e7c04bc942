/*
 * Attaches a custom provider to DDSUserSettings that forwards only the changed values to
 * LocalFileSettingsProvider, so unchanged settings are left out of each save.
 */
using System.Configuration;

namespace vs.Properties
{
    [SettingsProvider(typeof(DDSUserSettingsProvider))]
    internal sealed partial class DDSUserSettings
    {
    }

    /// <summary>
    /// 只儲存修改過的設定: Mono將未修改的設定存為空值, 之後讀到的字串設定都是空的
    /// </summary>
    internal class DDSUserSettingsProvider : LocalFileSettingsProvider
    {
        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values)
        {
            SettingsPropertyValueCollection changedValues = new SettingsPropertyValueCollection();
            foreach (SettingsPropertyValue value in values)
            {
                // Only values marked dirty reach the base provider; if none changed, an empty
                // collection is passed on.
                if (value.IsDirty)
                {
                    changedValues.Add(value);
                }
            }
            base.SetPropertyValues(context, changedValues);
        }
    }
}
