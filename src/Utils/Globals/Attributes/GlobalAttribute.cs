/*
 * An attribute that carries an optional asset path and name; blank arguments leave the matching
 * properties null.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Utils.Globals.Attributes {
    public class GlobalAttribute : Attribute {
        public string Name { get; }
        public string Path { get; }
        /// <summary>
        /// True only when the constructor received a non-blank path.
        /// </summary>
        public bool UseAsset => !string.IsNullOrWhiteSpace(this.Path);

        public GlobalAttribute(string path = null, string name = null) {
            if (!string.IsNullOrWhiteSpace(path)) {
                // Backslashes become forward slashes and surrounding whitespace is trimmed, so "
                // Data\Globals " becomes "Data/Globals".
                this.Path = path.Replace('\\', '/').Trim();
            }

            if (!string.IsNullOrWhiteSpace(name)) {
                this.Name = name.Trim();
            }
        }
    }
}
