/*
 * Looks up user-interface text by key and language code in a fixed in-memory table of English,
 * French and Spanish entries. The language comes from the app setting, unless that setting is
 * "Default" or empty; then the current UI culture picks it, with English for any other culture or
 * on failure. A lookup falls back first to the English entry and then to the key itself, so a
 * missing translation returns text instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CosmosVirtualPrinter.Localization
{
    public static class Strings
    {
        /// <summary>
        /// The outer key is the text key and the inner key is an uppercase two-letter language
        /// code; every entry here has EN, FR and ES. Default dictionary comparison is
        /// case-sensitive, so "fr" would not match "FR". ToastPdfSaved contains a {0} placeholder
        /// that callers must fill with string.Format.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> _translations = new Dictionary<string, Dictionary<string, string>>
        {
            { "MainFolder", new Dictionary<string, string> { { "EN", "Main Folder" }, { "FR", "Dossier principal" }, { "ES", "Carpeta principal" } } },
            { "Folder", new Dictionary<string, string> { { "EN", "Folder" }, { "FR", "Dossier" }, { "ES", "Carpeta" } } },
            { "SubFolder", new Dictionary<string, string> { { "EN", "Sub-folder" }, { "FR", "Sous-dossier" }, { "ES", "Subcarpeta" } } },
            { "Filename", new Dictionary<string, string> { { "EN", "Filename" }, { "FR", "Nom de fichier" }, { "ES", "Nombre de archivo" } } },
            { "Settings", new Dictionary<string, string> { { "EN", "Settings" }, { "FR", "Paramètres" }, { "ES", "Configuración" } } },
            { "SubFolderList", new Dictionary<string, string> { { "EN", "Sub-folder list" }, { "FR", "Liste de sous-dossiers" }, { "ES", "Lista de subcarpetas" } } },
            { "RootFolder", new Dictionary<string, string> { { "EN", "Root folder" }, { "FR", "Dossier racine" }, { "ES", "Carpeta raíz" } } },
            { "Language", new Dictionary<string, string> { { "EN", "Language" }, { "FR", "Langue" }, { "ES", "Idioma" } } },
            { "Theme", new Dictionary<string, string> { { "EN", "Theme" }, { "FR", "Thème" }, { "ES", "Tema" } } },
            { "ThemeDefault", new Dictionary<string, string> { { "EN", "Default (System)" }, { "FR", "Défaut (Système)" }, { "ES", "Predeterminado (Sistema)" } } },
            { "ThemeLight", new Dictionary<string, string> { { "EN", "Light" }, { "FR", "Clair" }, { "ES", "Claro" } } },
            { "ThemeDark", new Dictionary<string, string> { { "EN", "Dark" }, { "FR", "Sombre" }, { "ES", "Oscuro" } } },
            { "LangDefault", new Dictionary<string, string> { { "EN", "Default (System)" }, { "FR", "Défaut (Système)" }, { "ES", "Predeterminado (Sistema)" } } },
            { "LangEnglish", new Dictionary<string, string> { { "EN", "English" }, { "FR", "Anglais" }, { "ES", "Inglés" } } },
            { "LangFrench", new Dictionary<string, string> { { "EN", "French" }, { "FR", "Français" }, { "ES", "Francés" } } },
            { "LangSpanish", new Dictionary<string, string> { { "EN", "Spanish" }, { "FR", "Espagnol" }, { "ES", "Español" } } },
            { "Save", new Dictionary<string, string> { { "EN", "Save" }, { "FR", "Enregistrer" }, { "ES", "Guardar" } } },
            { "Cancel", new Dictionary<string, string> { { "EN", "Cancel" }, { "FR", "Annuler" }, { "ES", "Cancelar" } } },
            { "Browse", new Dictionary<string, string> { { "EN", "Browse..." }, { "FR", "Parcourir..." }, { "ES", "Examinar..." } } },
            { "ErrorNoRootFolder", new Dictionary<string, string> { { "EN", "Please configure the root folder in Settings." }, { "FR", "Veuillez configurer le dossier racine dans les paramètres." }, { "ES", "Por favor, configure la carpeta raíz en Configuración." } } },
            { "ErrorCreateDirectory", new Dictionary<string, string> { { "EN", "Could not create output directory." }, { "FR", "Impossible de créer le répertoire de sortie." }, { "ES", "No se pudo crear el directorio de salida." } } },
            { "ToastPdfSaved", new Dictionary<string, string> { { "EN", "PDF saved: {0}" }, { "FR", "PDF enregistré : {0}" }, { "ES", "PDF guardado: {0}" } } }
        };

        public static string GetEffectiveLanguage()
        {
            // The setting is read again on every call, so a language change applies to the next
            // Get without any cached value to reset.
            string lang = AppSettings.Instance.Language;
            if (lang == "Default" || string.IsNullOrEmpty(lang))
            {
                return DetectSystemLanguage();
            }
            // The stored code is returned unchecked; a code missing from the table, such as "DE",
            // later makes Get fall back to English.
            return lang;
        }

        public static string DetectSystemLanguage()
        {
            try
            {
                // For example, culture fr-CA gives "fr", which becomes "FR", while de-DE gives
                // "DE" and falls through to "EN". The invariant uppercase keeps the result
                // independent of the culture's own casing rules.
                string languageCode = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpperInvariant();
                switch (languageCode)
                {
                    case "FR": return "FR";
                    case "ES": return "ES";
                    default: return "EN";
                }
            }
            catch
            {
                // Any exception while reading the culture is swallowed, so language detection
                // never stops text lookup.
                return "EN";
            }
        }

        public static string Get(string key)
        {
            return Get(key, GetEffectiveLanguage());
        }

        public static string Get(string key, string language)
        {
            // A null key makes ContainsKey throw ArgumentNullException. An unknown key, such as
            // "Print", is returned unchanged, which leaves the raw key visible in the interface.
            if (_translations.ContainsKey(key))
            {
                var dict = _translations[key];
                if (dict.ContainsKey(language))
                {
                    return dict[language];
                }
                // Reached when the language code has no entry for this key, as with "DE" taken
                // from settings.
                if (dict.ContainsKey("EN"))
                {
                    return dict["EN"];
                }
            }
            return key;
        }
    }
}
