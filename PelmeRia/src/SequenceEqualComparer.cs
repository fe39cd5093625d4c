using System.Collections.Generic;
using System.Linq;

namespace PelmeRia
{
    /// <summary>
    /// Compare if two arrays have the same elements.
    /// </summary>
    public class SequenceEqualComparer<T> : IEqualityComparer<IEnumerable<T>>
    {
        /// <summary>
        /// Tests if two arrays have the same elements in the same order.
        /// </summary>
        /// <param name="x">First array</param>
        /// <param name="y">Second array</param>
        /// <returns>Whether or not they have the same elements</returns>
        public bool Equals(IEnumerable<T> x, IEnumerable<T> y)
        {
            // Validate parameters.
            if (x == null || y == null)
                return (x == null && y == null);


            // Return whether the sequences are equal.
            return x.SequenceEqual(y);
        }
        /// <summary>
        /// Must agree with Equals: equal sequences give equal hashes because each element is mixed
        /// in order. Null gives 0, and so does any value that hashes to 0.
        /// </summary>
        public int GetHashCode(IEnumerable<T> obj)
        {
            // Validate parameters.
            if (obj == null) return 0;
            // unchecked lets the multiply wrap around. FNV-style mix: start at the offset
            // 2166136261, then for each element XOR it in and multiply by 16777619.
            unchecked
            {
                // An empty sequence returns this seed cast to int, which is -2128831035.
                uint hash = 2166136261;

                // Combine the hash codes of the elements in order.
                foreach (var element in obj)
                    hash = (hash ^ (uint)element.GetHashCode()) * 16777619;


                // Return the combined hash code.
                return (int)hash;
            }
        }
    }
}
