/*
 * Identifies sections of interface language text, covering each menu, the table header and row
 * status, the add form, the settings pages, messages and errors.
 */
namespace Raptor.Shared
{
    public enum LanguageBlock
    {
        MainMenu,
        JobsMenu,
        EditMenu,
        ViewMenu,
        SettingsMenu,
        HelpMenu,
        ItemsMenu,
        TableMenu,
        TrayMenu,
        TableHeader,
        RowStatus,
        AddForm,
        General,
        Automatization,
        Interface,
        Connection,
        DLPlugins,
        Messages,
        Error,
        ErrorSolution,
        Other
    }
}
