/*
 * Game language codes. Each name is the prefix of the language's sheet, loaded from Resources as
 * Languages/<code>_0, and of its folder Languages/Assets/<code>/. NONE is 0 so that the default
 * current language of LocalizationManager differs from every real code; its CurrentLang setter
 * ignores the code already set, so a language at 0 would never be loaded.
 */
namespace DRAVATRO
{
    public enum LanguageCode
    {
        NONE = 0,
        EN,
    }
}
