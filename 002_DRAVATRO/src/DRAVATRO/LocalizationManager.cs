/*
 * Persistent singleton that owns the current language. Awake builds the list of configured
 * language codes and has LanguageLocalizer find which ones have text files. It then picks the
 * language mapped from the device's system language, or falls back to m_DefaultLanguage. Setting
 * CurrentLang loads that language's sheet, caches the ticket and coupon words that GetString swaps
 * when the operator menu selects coupons, and refreshes every active LocalizedAsset. GetAsset
 * and GetLanguageNewFontInfo resolve textures and fonts for the current language.
 */
namespace DRAVATRO
{
    using DRAVATRO.Localization;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class LocalizationManager : Singleton<LocalizationManager>
    {
        private LanguageCode m_CurLangCode;
        public List<FontOverwrite> m_LanguageOverwriteFonts = new List<FontOverwrite>();
        /// <summary>
        /// Inspector pairs of system language and language code. For a system language listed
        /// twice, GetLanguage returns the first entry.
        /// </summary>
        public List<AvailableLanguage> m_AvailableLanguages = new List<AvailableLanguage>();
        public LanguageCode m_DefaultLanguage = LanguageCode.EN;
        /// <summary>
        /// Distinct codes from m_AvailableLanguages, filled in Awake; the CurrentLang setter
        /// refuses codes not in this list.
        /// </summary>
        private LanguageCode[] m_AllAvailableLanguages = new LanguageCode[0];
        /// <summary>
        /// Cached in the current language by the CurrentLang setter. These stay empty until a
        /// language is set, which turns the replacement off.
        /// </summary>
        private string m_TicketString = string.Empty;
        private string m_CouponString = string.Empty;
        private string m_TicketSingularString = string.Empty;
        private string m_CouponSingularString = string.Empty;

        public override void Awake()
        {
            Singleton<LocalizationManager>.m_DontDestroyOnLoad = true;
            base.Awake();
            // Must run before CurrentLang is set, because the setter checks codes against this
            // list.
            this.SetAllAvailableLanguages();
            LanguageLocalizer.ReadLanguages();
            AvailableLanguage language = this.GetLanguage(Application.systemLanguage);
            if (language != null)
            {
                this.CurrentLang = language.m_LanguageCode;
            }
            else
            {
                this.CurrentLang = this.m_DefaultLanguage;
            }
        }

        /// <summary>
        /// Looks up the key and turns each '*' into a line break. When RedemptionUnit is 1, it
        /// replaces the cached ticket words with the coupon words in stored, lower and upper case,
        /// plural first and then singular. Example: with ticket entry "Tickets" and coupon entry
        /// "Coupons", "WIN*TICKETS" becomes "WIN" and "COUPONS" on two lines.
        /// </summary>
        public string GetString(string i_Key)
        {
            if (string.IsNullOrEmpty(i_Key))
            {
                return string.Empty;
            }
            string localized = LanguageLocalizer.Get(i_Key).Replace("*", "\n");
            if (Singleton<OperatorMenu>.Instance.RedemptionUnit == 1)
            {
                if (!string.IsNullOrEmpty(this.m_TicketString))
                {
                    localized = localized.Replace(this.m_TicketString, this.m_CouponString);
                    localized = localized.Replace(this.m_TicketString.ToLower(), this.m_CouponString.ToLower());
                    localized = localized.Replace(this.m_TicketString.ToUpper(), this.m_CouponString.ToUpper());
                }
                if (!string.IsNullOrEmpty(this.m_TicketSingularString))
                {
                    localized = localized.Replace(this.m_TicketSingularString, this.m_CouponSingularString);
                    localized = localized.Replace(this.m_TicketSingularString.ToLower(), this.m_CouponSingularString.ToLower());
                    localized = localized.Replace(this.m_TicketSingularString.ToUpper(), this.m_CouponSingularString.ToUpper());
                }
            }
            return localized;
        }

        public string GetString(LocID i_Key)
        {
            return this.GetString(i_Key.ToString());
        }

        /// <summary>
        /// Loads Languages/Assets/&lt;lang&gt;/&lt;name&gt;, for example Languages/Assets/EN/Logo,
        /// and returns null when no such resource exists.
        /// </summary>
        public UnityEngine.Object GetAsset(string i_Name)
        {
            return Resources.Load("Languages/Assets/" + this.CurrentLang + "/" + i_Name);
        }

        private void SetAllAvailableLanguages()
        {
            List<LanguageCode> languageCodes = new List<LanguageCode>();
            foreach (AvailableLanguage language in this.m_AvailableLanguages)
            {
                if (!languageCodes.Contains(language.m_LanguageCode))
                {
                    languageCodes.Add(language.m_LanguageCode);
                }
            }
            this.m_AllAvailableLanguages = languageCodes.ToArray();
        }

        private AvailableLanguage GetLanguage(SystemLanguage i_Language)
        {
            foreach (AvailableLanguage language in this.m_AvailableLanguages)
            {
                if (language.m_SystemLanguage == i_Language)
                {
                    return language;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when the font has no FontOverwrite, or when none of its entries is for the
        /// current language.
        /// </summary>
        public LanguageFontInfo GetLanguageNewFontInfo(Font i_Font)
        {
            FontOverwrite overwrite = this.m_LanguageOverwriteFonts.Find(FontOverwrite => FontOverwrite.m_Font == i_Font);
            if ((overwrite == null) || (overwrite.m_FontInfos == null))
            {
                return null;
            }
            return overwrite.m_FontInfos.Find(LanguageFont => LanguageFont.m_LanguageCode == this.CurrentLang);
        }

        private bool IsLanguageExist(LanguageCode i_Lang)
        {
            for (int i = 0; i < this.m_AllAvailableLanguages.Length; i++)
            {
                if (this.m_AllAvailableLanguages[i] == i_Lang)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// FindObjectsOfType returns only active objects; inactive ones localize in their own Awake
        /// when first activated.
        /// </summary>
        private void UpdateLocalizedAssets()
        {
            LocalizedAsset[] assets = (LocalizedAsset[]) UnityEngine.Object.FindObjectsOfType(typeof(LocalizedAsset));
            foreach (LocalizedAsset asset in assets)
            {
                asset.LocalizeAsset();
            }
        }

        public LanguageCode CurrentLang
        {
            get
            {
                return this.m_CurLangCode;
            }
            // Ignores the code already set and codes missing from the configured list. The sheet
            // is loaded and the ticket words are cached before the assets refresh, so the refresh
            // swaps the new language's ticket words.
            set
            {
                if ((this.m_CurLangCode != value) && this.IsLanguageExist(value))
                {
                    Debug.Log("[ LOCALIZATION ] set to " + value);
                    this.m_CurLangCode = value;
                    LanguageLocalizer.SwitchLanguage(value);
                    this.m_TicketString = this.GetString(LocID.id_Operator_Tickets);
                    this.m_CouponString = this.GetString(LocID.id_Operator_Coupons);
                    this.m_TicketSingularString = this.GetString(LocID.id_Operator_Tickets_Singular);
                    this.m_CouponSingularString = this.GetString(LocID.id_Operator_Coupons_Singular);
                    this.UpdateLocalizedAssets();
                }
            }
        }

        public LanguageCode[] AllAvailableLanguages
        {
            get
            {
                return this.m_AllAvailableLanguages;
            }
        }

        private LanguageCode CurrentLanguage
        {
            get
            {
                return this.m_CurLangCode;
            }
        }
    }
}
