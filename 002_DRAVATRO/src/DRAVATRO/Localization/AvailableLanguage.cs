/*
 * Inspector pair mapping a device system language to a game language code.
 */
namespace DRAVATRO.Localization
{
    using System;
    using UnityEngine;

    [Serializable]
    public class AvailableLanguage
    {
        public SystemLanguage m_SystemLanguage;
        public LanguageCode m_LanguageCode;
    }
}
