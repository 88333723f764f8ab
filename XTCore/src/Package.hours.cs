using XTModel;

namespace XTCore
{
    public abstract partial class Package
    {
        /// <summary>
        /// Calculates the hour and cost sums of this package (and its children when recursive);
        /// CalculateHours then goes up the tree.
        /// </summary>
        protected abstract void InternalCalculateHours(bool recursive, Entities ent = null);
    }
}
