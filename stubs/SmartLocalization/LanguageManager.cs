// Stand-in for SmartLocalization.LanguageManager and SmartCultureInfo (the SmartLocalization asset is not here).
// The texts come from the game's language tables, one per language at <Resources root>/Localization/<code>.json (one
// JSON object of key -> text); English ("en") is the language at start. A key the table lacks answers the key itself
// (with a warning), so a caller that formats, measures or upper-cases the text still runs and the gap shows on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;
        public string nativeName;

        internal SmartCultureInfo(string languageCode, string nativeName)
        {
            this.languageCode = languageCode;
            this.nativeName = nativeName;
        }
    }

    public class LanguageManager
    {
        static LanguageManager _instance;

        readonly Dictionary<string, SmartCultureInfo> _cultures = new Dictionary<string, SmartCultureInfo>();
        Dictionary<string, string> _texts = new Dictionary<string, string>();
        string _code = "en";
        string _loadedFile;
        string _missingFile;

        public static LanguageManager Instance { get { return _instance ?? (_instance = new LanguageManager()); } }

        // null while the current language's table cannot be found.
        public SmartCultureInfo CurrentlyLoadedCulture
        {
            get
            {
                Texts();
                return _loadedFile == null ? null : Culture(_code);
            }
        }

        public string GetTextValue(string key)
        {
            string text;
            if (key != null && Texts().TryGetValue(key, out text)) return text;
            if (!string.IsNullOrEmpty(key)) Debug.LogWarning("LanguageManager: no text for key '" + key + "'");
            // A missing key gives the key itself here, unlike SmartLocalization, which logs an
            // error and returns null.
            return key;
        }

        // The keys that start with category (e.g. "Hint."), in the table's order.
        public List<string> GetKeysWithinCategory(string category)
        {
            if (string.IsNullOrEmpty(category)) return new List<string>();
            return Texts().Keys.Where(k => k.StartsWith(category, StringComparison.Ordinal)).ToList();
        }

        // One entry per language table file; the same SmartCultureInfo object each time for a language.
        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            var folder = Folder();
            if (!Directory.Exists(folder)) return new List<SmartCultureInfo>();
            return Directory.GetFiles(folder, "*.json").Select(Path.GetFileNameWithoutExtension)
                .OrderBy(c => c, StringComparer.Ordinal).Select(Culture).ToList();
        }

        public void ChangeLanguage(string languageCode)
        {
            if (string.IsNullOrEmpty(languageCode) || !File.Exists(FileOf(languageCode)))
            {
                Debug.LogError("LanguageManager: language '" + languageCode + "' is not supported");
                return;
            }
            _code = languageCode;
            Texts();
        }

        // The current language's table, read again when the Resources root has moved.
        Dictionary<string, string> Texts()
        {
            var file = FileOf(_code);
            if (file == _loadedFile) return _texts;
            _texts = new Dictionary<string, string>();
            _loadedFile = null;
            if (!File.Exists(file))
            {
                if (file != _missingFile) Debug.LogError("LanguageManager: no language table at " + file);
                _missingFile = file;
                return _texts;
            }
            _loadedFile = file;
            try
            {
                var options = new JsonDocumentOptions
                {
                    CommentHandling = JsonCommentHandling.Skip,
                    AllowTrailingCommas = true
                };
                using (var doc = JsonDocument.Parse(File.ReadAllText(file), options))
                    foreach (var p in doc.RootElement.EnumerateObject()) _texts[p.Name] = p.Value.GetString();
            }
            catch (Exception e)
            {
                Debug.LogError("LanguageManager: cannot read " + file + ": " + e.Message);
            }
            return _texts;
        }

        SmartCultureInfo Culture(string code)
        {
            SmartCultureInfo culture;
            if (_cultures.TryGetValue(code, out culture)) return culture;
            return _cultures[code] = new SmartCultureInfo(code, NativeName(code));
        }

        static string NativeName(string code)
        {
            try { return CultureInfo.GetCultureInfo(code).NativeName; }
            catch (CultureNotFoundException) { return code; }
        }

        static string Folder() { return Path.Combine(UnityEngine.Resources.RootPath, "Localization"); }

        static string FileOf(string code) { return Path.Combine(Folder(), code + ".json"); }
    }
}
