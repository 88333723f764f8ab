using System;

namespace DalteRen.TimePeriod
{
    /// <summary>
    /// an entry that is valid for a period of time
    /// </summary>
    public interface ITimePeriod : ICloneable
    {
        /// <summary>
        /// The interface sets no order between ValidFrom and ValidUntil; both setters can be called
        /// independently.
        /// </summary>
        DateTime ValidFrom { get; set; }

        DateTime ValidUntil { get; set; }

        int AutoID { get; set; }
    }
}
