/*
 * Keeps one wage per period. InsertEntry and RemoveEntry hand the entry to TimePeriodList, which
 * keeps date order and cuts back or splits overlapping periods. Validate checks each wage and any
 * overlap still left, and ListIsEqualTo compares two lists by period and rate in either order.
 */
namespace DalteRen.Shared
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using CommonStrings;
    using DalteRen.DataContracts;
    using DalteRen.TimePeriod;

    /// <summary>
    /// The wages of a package, an employee or a customer, one for each period
    /// </summary>
    public class WageList : List<WageData>
    {
        public WageList()
        {
        }

        /// <summary>
        /// A null sequence gives an empty list instead of an error.
        /// </summary>
        public WageList(IEnumerable<WageData> wages) : base(wages ?? Enumerable.Empty<WageData>())
        {
        }

        public void InsertEntry(WageData wage)
        {
            // An entry from the 10th to the 20th inside a period from the 1st to the 31st leaves
            // three periods: the 1st to the 9th, the entry, and the 21st to the 31st.
            this.InsertIntoList(wage);
        }

        public void RemoveEntry(WageData wage)
        {
            this.RemoveFromList(wage);
        }

        /// <summary>
        /// Throws a ValidationException when a wage is invalid or two periods overlap
        /// </summary>
        public void Validate()
        {
            List<ValidationResult> results = new List<ValidationResult>();
            foreach (WageData wage in this)
            {
                results.AddRange(wage.Validate(new ValidationContext(wage)));
            }
            List<WageData> sorted = this.OrderBy(w => w.ValidFrom).ToList();
            for (int i = 0; i < sorted.Count - 1; i++)
            {
                // Both ends are inclusive, so a period that ends on the day the next one starts
                // counts as an overlap.
                if (sorted[i].ValidUntil >= sorted[i + 1].ValidFrom)
                {
                    results.Add(new ValidationResult(Strings.Error_WageStartNotAfterEnd));
                }
            }
            if (results.Any())
            {
                throw new ValidationException(InterfaceTools.GetValidationText(results, typeof(WageData)));
            }
        }

        /// <summary>
        /// True when other holds the same periods with the same rates
        /// </summary>
        public bool ListIsEqualTo(IEnumerable<WageData> other)
        {
            List<WageData> mine = this.OrderBy(w => w.ValidFrom).ToList();
            List<WageData> theirs = (other ?? Enumerable.Empty<WageData>()).OrderBy(w => w.ValidFrom).ToList();
            // Pairs are matched by position after sorting, and a missing rate counts as zero.
            return mine.Count == theirs.Count && mine.Zip(theirs, (a, b) => a.ValidFrom == b.ValidFrom && a.ValidUntil == b.ValidUntil
                && a.WageIntern.GetValueOrDefault() == b.WageIntern.GetValueOrDefault() && a.WageExtern.GetValueOrDefault() == b.WageExtern.GetValueOrDefault()).All(x => x);
        }
    }
}
