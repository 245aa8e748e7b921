using System;
using System.Linq;

namespace Utils.Extensions {
    public static class TypeExtensions {
        /// <summary>
        /// Returns the type's Name. When the name contains a dot, only the part from the last dot
        /// onward is kept, including the dot.
        /// </summary>
        public static string ToName(this Type type) {
            var result = type.Name;
            if (result.Contains("."))
                result = result.Substring(result.LastIndexOf(".", StringComparison.Ordinal));
            return result;
        }
    }
}
