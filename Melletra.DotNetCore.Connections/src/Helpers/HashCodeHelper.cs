using System;
using System.Collections;
using System.Collections.Generic;

namespace Melletra.DotNetCore.Connections.Helpers
{
    /// <summary>
    /// This is a static class for helping with hashcodes
    /// See: http://stackoverflow.com/a/5221410
    /// </summary>
    public static class HashCodeHelper
    {
        /// <summary>
        /// Generates a hashcode for a var value list of objects
        /// 
        /// This version uses the default object key compare method provided by microsoft
        /// </summary>
        /// <param name="args">The list of objects to hashcode - Can be anything - The generic type will be object</param>
        /// <returns>A hashcode for the object list provided</returns>
        public static int CombineHashCodes(params object[] args)
        {
            return CombineHashCodes(EqualityComparer<object>.Default, args);
        }

        /// <summary>
        /// Generates a hashcode for a var value list of objects
        /// 
        /// This version uses the provided equality comparer to compare the objects given
        /// </summary>
        /// <param name="comparer">The comparer to use to evaluate the hashcode from - normally this is Object EqualityComparer of Default</param>
        /// <param name="args">The list of objects to hashcode - Can be anything - The generic type will be object</param>
        /// <returns>A hashcode for the object list provided</returns>
        public static int CombineHashCodes(IEqualityComparer comparer, params object[] args)
        {
            // An empty argument list is rejected rather than hashed to zero.
            if (args == null) throw new ArgumentNullException("args");
            if (args.Length == 0) throw new ArgumentException("args");
            unchecked
            {
                int hashcode = 0;
                foreach (var i in args)
                {
                    // Shift-minus is hash*31, so for hashes 1 and 2 the result is (0*31^1)*31^2 =
                    // 1*31^2 = 33; order of arguments changes the result, and unchecked lets it
                    // wrap on overflow.
                    hashcode = (hashcode << 5) - hashcode ^ comparer.GetHashCode(i);
                }
                return hashcode;
            }
        }
    }
}
