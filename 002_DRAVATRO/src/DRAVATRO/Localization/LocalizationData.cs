/*
 * Inspector data for font swaps: each FontOverwrite names a source font and its replacement font
 * per language, looked up by LocalizationManager.GetLanguageNewFontInfo.
 */
namespace DRAVATRO.Localization
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
    public class FontOverwrite
    {
        public Font m_Font;
        public List<LanguageFontInfo> m_FontInfos;

        public FontOverwrite()
        {
            this.m_FontInfos = new List<LanguageFontInfo>();
        }
    }

    [Serializable]
    public class LanguageFontInfo
    {
        public LanguageCode m_LanguageCode;
        public Font m_NewFont;
    }
}
