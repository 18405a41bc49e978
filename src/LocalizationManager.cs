/*
 * Loads one language's texts into a table that each init replaces whole, so no key of an earlier
 * language lingers, and serves them by slug with a caller-given fallback.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Mew.Localization
{
    /// <summary>
    /// Interface texts of the current language, read from Resources/Localization/[code].txt, one
    /// key=value line each; the keys are the LocalSlugs values.
    /// </summary>
    public static class LocalizationManager
    {
        public static string currentLanguage;

        /// <summary>
        /// Empty until init runs, so any earlier lookup gives its fallback.
        /// </summary>
        private static Dictionary<string, string> texts = new Dictionary<string, string>();

        public static void init(string code)
        {
            texts = new Dictionary<string, string>();
            TextAsset data = Resources.Load<TextAsset>("Localization/" + code);
            foreach (string line in data.text.Split('\n'))
            {
                int split = line.IndexOf('=');
                // Only the first '=' splits the line, so values may contain '='. A line without
                // '=', or one that starts with it, is skipped, and a repeated key keeps its last
                // value.
                if (split > 0)
                {
                    texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
        }

        public static string getLocalText(string slug, string fallback)
        {
            string text;
            if (texts.TryGetValue(slug, out text))
            {
                return text;
            }
            return fallback;
        }
    }
}
