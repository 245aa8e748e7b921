// Stand-in for Sirenix.Utilities' AppendWith (Odin Inspector): concatenates two sequences.
using System.Collections.Generic;
using System.Linq;

namespace Sirenix.Utilities
{
    /// <summary>Sequence helpers the scripts use.</summary>
    public static class LinqExtensions
    {
        /// <summary>The items of the source followed by those of append.</summary>
        public static IEnumerable<T> AppendWith<T>(this IEnumerable<T> source, IEnumerable<T> append)
        {
            return source.Concat(append);
        }
    }
}
