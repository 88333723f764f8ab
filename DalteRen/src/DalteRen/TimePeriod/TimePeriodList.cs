namespace DalteRen.TimePeriod
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Keeps a list of periods (valid from and until, both days included) free of overlaps
    /// </summary>
    public static class TimePeriodList
    {
        /// <summary>
        /// Inserts the entry in date order; periods it covers go, periods it overlaps are cut back
        /// (a period around it is split in two)
        /// </summary>
        public static void InsertIntoList<T>(this IList<T> list, T entry) where T : ITimePeriod
        {
            foreach (T period in list.ToList())
            {
                if (period.ValidUntil < entry.ValidFrom || period.ValidFrom > entry.ValidUntil)
                {
                    continue;
                }
                if (period.ValidFrom < entry.ValidFrom && period.ValidUntil > entry.ValidUntil)
                {
                    T rest = (T)period.Clone();
                    rest.AutoID = 0;
                    rest.ValidFrom = entry.ValidUntil.AddDays(1);
                    list.Insert(list.IndexOf(period) + 1, rest);
                }
                if (period.ValidFrom < entry.ValidFrom)
                {
                    period.ValidUntil = entry.ValidFrom.AddDays(-1);
                }
                else if (period.ValidUntil > entry.ValidUntil)
                {
                    period.ValidFrom = entry.ValidUntil.AddDays(1);
                }
                else
                {
                    list.Remove(period);
                }
            }
            int index = 0;
            while (index < list.Count && list[index].ValidFrom < entry.ValidFrom)
            {
                index++;
            }
            list.Insert(index, entry);
        }

        public static void RemoveFromList<T>(this IList<T> list, ITimePeriod entry) where T : ITimePeriod
        {
            list.Remove(entry is T item && list.Contains(item) ? item : list.FirstOrDefault(p => p.AutoID == entry.AutoID));
        }

        /// <summary>
        /// Cuts back every period that overlaps the next one (the list in date order); true when one was corrected
        /// </summary>
        public static bool ValidateAndCorrect<T>(this IList<T> list) where T : ITimePeriod
        {
            bool corrected = false;
            for (int i = 0; i < list.Count - 1; i++)
            {
                if (list[i].ValidUntil >= list[i + 1].ValidFrom)
                {
                    list[i].ValidUntil = list[i + 1].ValidFrom.AddDays(-1);
                    corrected = true;
                }
            }
            return corrected;
        }

        /// <summary>
        /// InterfaceTools.CompareFloat as an extension of decimal
        /// </summary>
        public static int CompareFloat(this decimal a, decimal b, decimal eps)
        {
            return InterfaceTools.CompareFloat(a, b, eps);
        }
    }
}
