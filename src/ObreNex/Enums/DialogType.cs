/*
 * Numbered dialog kinds in which None is 3, not 0, so a default value means Information.
 */
namespace ObreNex.Enums
{
    public enum DialogType
    {
        Information = 0,
        Warning = 1,
        Error = 2,
        None = 3,
        ScanWarning = 4,
        TempRed = 5,
        TempYellow = 6
    }
}
