// Stand-in for I2.Loc.LocalizationManager (I2 Localization): translations from an in-memory term table.
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Translates terms of the current language from a table the host fills with
    /// <see cref="AddTerm"/>; an unknown term has no translation (null). Cleared on engine reset.
    /// </summary>
    public static class LocalizationManager
    {
        private static readonly Dictionary<string, string> _terms = new Dictionary<string, string>();

        static LocalizationManager()
        {
            EngineLoop.Resetting += _terms.Clear;
        }

        public static void AddTerm(string term, string translation)
        {
            _terms[term] = translation;
        }

        public static string GetTranslation(string Term)
        {
            return Term != null && _terms.TryGetValue(Term, out string translation) ? translation : null;
        }
    }
}
