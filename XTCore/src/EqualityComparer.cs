using System;
using System.Collections.Generic;

namespace XTCore
{
    /// <summary>
    /// Lets a delegate decide equality for dictionaries, sets and LINQ operators such as Distinct.
    /// </summary>
    public class EqualityComparer<T> : IEqualityComparer<T>
    {

        public EqualityComparer(Func<T, T, bool> cmp)
        {
            this.cmp = cmp;
        }

        public bool Equals(T x, T y)
        {
            return cmp(x, y);
        }

        public int GetHashCode(T obj)
        {
            // cmp gives no hash, so every item shares one hash and cmp alone decides equality
            // in hashed collections.
            return 0;
        }

        public Func<T, T, bool> cmp { get; set;}
    }
}
