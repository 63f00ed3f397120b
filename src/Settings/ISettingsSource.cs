/*
 * Reads and writes Setting values by group and name, with group saves bracketed by
 * BeginSaveSettings and EndSaveSettings.
 */
namespace Raptor.Settings
{
    public interface ISettingsSource
    {
        Setting GetSetting(string group, string name, bool isReadOnly);

        void SetSetting(Setting setting);

        void BeginSaveSettings(string settingsGroup);

        void SaveSetting(Setting setting);

        void EndSaveSettings();
    } //ISettingsSource
}
