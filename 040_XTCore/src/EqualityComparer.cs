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
            // The hash comes from the object itself and not from cmp; two items that cmp treats as
            // equal but that hash differently will not be matched in hashed collections.
            return obj.GetHashCode();
        }

        public Func<T, T, bool> cmp { get; set;}
    }
}
