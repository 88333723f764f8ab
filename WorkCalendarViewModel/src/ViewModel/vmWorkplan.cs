/*
 * Holds an employee's work plan as periods ordered by ValidFrom and tidies them on request.
 * Sanitize re-sorts the periods, runs ValidateAndCorrect, then folds each run of neighbouring
 * periods with matching weekday hours into its first period, returning a correction message or an
 * empty string.
 */
using CommonStrings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WorkCalendarInterface.DataContracts;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.TimePeriod;

namespace WorkCalendarViewModel.ViewModel
{
   public class vmWorkplan
   {
      public vmWorkplan(IEnumerable<WorkplanData> dataList, EmployeeData employee)
      {
         Periods = new ObservableCollection<vmWorkplanEntry>();
         foreach (var e in dataList.OrderBy(d =>
         {   return d.ValidFrom; }))
            Periods.Add(new vmWorkplanEntry(e));
         Employee = employee;
      }

      public EmployeeData Employee { get; set; }

      public ObservableCollection<vmWorkplanEntry> Periods { get; }

      public string Sanitize()
      {
         var result = string.Empty;
         // Periods has no setter, so the sorted order is written back by clearing and re-adding.
         List<vmWorkplanEntry> sortedPeriods = Periods.OrderBy(en => en.ValidFrom).ToList();
         Periods.Clear();
         sortedPeriods.ForEach(en => { Periods.Add(en); });

         if (Periods.ValidateAndCorrect())
            result = Strings.Error_PeriodsWhereCorrected;

         var deletirteEntries = new List<vmWorkplanEntry>();
         vmWorkplanEntry e1 = null;
         for (var i = 0; i < Periods.Count - 1; i++)
         {
            // e1 only advances to entries not already merged, so for a run A, B, C with matching
            // hours A stays e1 and A.ValidUntil ends as C.ValidUntil.
            if (!deletirteEntries.Contains(Periods[i]))
               e1 = Periods[i];
            var e2 = Periods[i + 1];
            if (e1.HoursMon.CompareFloat(e2.HoursMon, 0.001m) == 0
               && e1.HoursTue.CompareFloat(e2.HoursTue, 0.001m) == 0
               && e1.HoursWed.CompareFloat(e2.HoursWed, 0.001m) == 0
               && e1.HoursThu.CompareFloat(e2.HoursThu, 0.001m) == 0
               && e1.HoursFri.CompareFloat(e2.HoursFri, 0.001m) == 0
               && e1.HoursSat.CompareFloat(e2.HoursSat, 0.001m) == 0
               && e1.HoursSun.CompareFloat(e2.HoursSun, 0.001m) == 0)
            {
               e1.ValidUntil = e2.ValidUntil;
               deletirteEntries.Add(e2);
            }
         }
         // Removal waits until after the loop because removing inside it would shift the indices
         // being walked.
         foreach (var e in deletirteEntries)
         {
            Periods.Remove(e);
         }
         return result;
      }
   }
}
