using System.Collections.Generic;

namespace Fentevo.FentevoLib.Translations
{
    /// <summary>
    /// Texts of the program by key and language. The program's data store hands them over when it
    /// loads (Clear, then Add for each text); a key with no text in the language gives the
    /// caller's fallback.
    /// </summary>
    public static class TranslationManager
    {
        private static readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public static void Clear()
        {
            lock (texts)
            {
                texts.Clear();
            }
        }

        public static void Add(string key, string language, string text)
        {
            lock (texts)
            {
                texts[Id(key, language)] = text;
            }
        }

        public static string Translate(string key, string fallbackText, string language)
        {
            string text;
            lock (texts)
            {
                if (key != null && texts.TryGetValue(Id(key, language), out text) && !string.IsNullOrEmpty(text))
                    return text;
            }
            return fallbackText;
        }

        private static string Id(string key, string language)
        {
            return (language ?? "") + "\n" + key;
        }
    }
}
