/*
 * String helpers for localization lookup and for turning identifiers into spaced names.
 */
using System.Text;
using I2.Loc;

namespace Utils.Extensions {
    public static class StringExtensions {
        public static string Translate(this string str) {
            string translation = LocalizationManager.GetTranslation(str);
            // Falls back to the key itself when the lookup returns null, an empty string or
            // whitespace.
            return string.IsNullOrWhiteSpace(translation) ? str : translation;
        }

        public static string ToName(this string str) {
            var result = new StringBuilder();
            char previousChar = (char) 0;
            foreach (var c in str) {
                var character = c;
                // For example, "MaxHealth" becomes "Max health" and "HP" becomes "H p". The first
                // character, and a capital that follows a space, are left unchanged.
                if (char.IsUpper(character) && result.Length > 0 && previousChar != ' ') {
                    result.Append(' ');
                    character = char.ToLower(character);
                }

                result.Append(character);
                previousChar = character;
            }

            return result.ToString();
        }
    }
}
