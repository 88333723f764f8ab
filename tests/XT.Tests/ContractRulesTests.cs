/*
 * Checks the validation rules of the data contracts and the exact texts they report. It also
 * covers the wage list's period handling and some numeric and logging helpers of InterfaceTools.
 * Two routes are used: Messages runs the attribute-driven Validator over every property, while
 * direct calls to Validate(null) reach the contract's own checks. Some of those checks also
 * correct the value they report.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using CommonStrings;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using DalteRen.Shared;
using Xunit;

namespace XT.Tests
{
    /// <summary>
    /// The validation rules of the data contracts (DalteRen) and the texts they report
    /// </summary>
    public class ContractRulesTests
    {
        /// <summary>
        /// Returns only the error texts. Passing true as the last argument makes the Validator
        /// check all property attributes, not just Required, so the expected lists below hold every
        /// reported rule.
        /// </summary>
        private static List<string> Messages(object data)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(data, new ValidationContext(data), results, true);
            return results.Select(r => r.ErrorMessage).ToList();
        }

        [Fact]
        public void PackageCaptionIsRequiredAndChecked()
        {
            Assert.Contains(string.Format(Strings.Error_FieldRequired, Strings.Caption_Name), Messages(new PackageData { Caption = "" }));
            // The message names the offending character after a colon and a space; here that is
            // the tab taken from "a\tb".
            Assert.Contains(Strings.Error_InvalidNodeName + ": \t", new PackageData { Caption = "a\tb" }.Validate(null).Select(r => r.ErrorMessage));
            Assert.Empty(Messages(new PackageData { Caption = "Project 1" }));
        }

        [Fact]
        public void PackageNegativeValueIsReportedAndReset()
        {
            var package = new PackageData { Caption = "P", DebitHours = -3 };
            // A negative value gives exactly one result, prefixed by the upper-cased field name.
            // Validate also sets the field back to 0, so validating changes the object.
            var message = Assert.Single(package.Validate(null)).ErrorMessage;
            Assert.Equal("DEBITHOURS: " + Strings.Error_ValueIsNegative, message);
            Assert.Equal(0, package.DebitHours);
        }

        [Fact]
        public void FixedOfferBelowCommittedHoursIsRaised()
        {
            // With Fixed billing, offered 2 is below prepared 3 plus billed 2. The rule reports
            // the value as too low and raises OfferedHours to 5.
            var package = new PackageData { Caption = "P", Billtype = BillType.Fixed, OfferedHours = 2, PreparedHours = 3, BilledHours = 2 };
            Assert.Contains("OFFEREDHOURS: " + Strings.Error_ValueTooLow, package.Validate(null).Select(r => r.ErrorMessage));
            Assert.Equal(5, package.OfferedHours);
            package = new PackageData { Caption = "P", Billtype = BillType.Credit, OfferedHours = 2, PreparedHours = 3 };
            Assert.Empty(package.Validate(null));
        }

        [Fact]
        public void SessionRulesReportTheirTexts()
        {
            var day = new DateTime(2026, 3, 2);
            // From 8 to 17 is 9 hours; less a pause of 1 this matches Hours 8. Setting Hours to 9
            // breaks that balance, and the duration text becomes the only message.
            var session = new SessionData { Date = day, StartTime = day.AddHours(8), EndTime = day.AddHours(17), Hours = 8, Pause = 1, Description = "work" };
            Assert.Empty(Messages(session));
            session.Hours = 9;
            Assert.Equal(new[] { Strings.Error_SessionInvalidDuration }, Messages(session));
            // An end before the start and a negative pause are both reported in one pass, because
            // all properties are validated.
            session = new SessionData { Date = day, StartTime = day.AddHours(9), EndTime = day.AddHours(8), Pause = -1, Description = "x" };
            var messages = Messages(session);
            Assert.Contains(Strings.Error_SessionInvalidTimestamps, messages);
            Assert.Contains(Strings.Error_SessionInvalidPause, messages);
            // A missing Description is reported even when the times and hours agree.
            Assert.Contains(Strings.Error_SessionMissingDescription, Messages(new SessionData { Date = day, StartTime = day, EndTime = day.AddHours(1), Hours = 1 }));
        }

        [Fact]
        public void CostNeedsCategoryAndValidText()
        {
            // Without a CategoryID, the category rule is the only failure the attribute pass
            // reports.
            Assert.Equal(new[] { Strings.Error_CategoryRequired }, Messages(new CostData { Date = DateTime.Today, Description = "Taxi" }));
            var cost = new CostData { Date = DateTime.Today, CategoryID = 1, Description = "Taxi", Memo = "a\u0001", EmployeeID = -1 };
            var messages = cost.Validate(null).Select(r => r.ErrorMessage).ToList();
            Assert.Contains(Strings.Error_InvalidEmployee, messages);
            // A control character in Memo is reported with the field caption and the character in
            // parentheses. Both of these texts come from the contract's own Validate.
            Assert.Contains(Strings.Caption_Memo + ": " + Strings.Error_InvalidChar + "(\u0001)", messages);
        }

        [Fact]
        public void WageRulesAndOverlappingPeriods()
        {
            // A ValidFrom a month after ValidUntil fails the start-before-end rule alone.
            var wage = new WageData { ValidFrom = new DateTime(2026, 2, 1), ValidUntil = new DateTime(2026, 1, 1) };
            Assert.Equal(new[] { Strings.Error_WageStartNotAfterEnd }, Messages(wage));
            // A list holding only the default wage validates. Adding a year-long period that
            // overlaps it makes Validate throw rather than return results.
            var list = new WageList(new[] { InterfaceTools.GetNewDefaultWage() });
            list.Validate();
            list.Add(new WageData { ValidFrom = new DateTime(2026, 1, 1), ValidUntil = new DateTime(2026, 12, 31), WageIntern = 50 });
            Assert.Throws<ValidationException>(() => list.Validate());
        }

        [Fact]
        public void InsertedWageSplitsThePeriodAroundIt()
        {
            var list = new WageList(new[] { InterfaceTools.GetNewDefaultWage(new WageData { WageIntern = 40 }) });
            var year = new WageData { ValidFrom = new DateTime(2026, 1, 1), ValidUntil = new DateTime(2026, 12, 31), WageIntern = 50 };
            // InsertEntry cuts the default wage around the new period. The part before ends the
            // day before the new start, and the part after starts the day after the new end,
            // giving rates 40, 50, 40.
            list.InsertEntry(year);
            Assert.Equal(new decimal?[] { 40, 50, 40 }, list.Select(w => w.WageIntern));
            Assert.Equal(new DateTime(2025, 12, 31), list[0].ValidUntil);
            Assert.Equal(new DateTime(2027, 1, 1), list[2].ValidFrom);
            list.Validate();
            // ListIsEqualTo compares entries: the single default wage differs from the split list,
            // while a list of clones matches it.
            Assert.False(list.ListIsEqualTo(new[] { InterfaceTools.GetNewDefaultWage(new WageData { WageIntern = 40 }) }));
            Assert.True(list.ListIsEqualTo(new WageList(list.Select(w => w.Clone()))));
        }

        [Fact]
        public void CompareFloatAndDurations()
        {
            // A difference of 0.0001 is within the tolerance 0.001, so the values count as equal.
            // Note the sign: a smaller first value gives 1 and a larger one gives -1.
            Assert.Equal(0, InterfaceTools.CompareFloat(1.0001m, 1m, 0.001m));
            Assert.Equal(1, InterfaceTools.CompareFloat(1m, 2m, 0.001m));
            Assert.Equal(-1, InterfaceTools.CompareFloat(2m, 1m, 0.001m));
            // DurationToStr writes decimal hours as h:mm. 0.2583 h is 15.498 minutes, shown as
            // 1:15, and 61/60 h gives 1:01. decimal.MaxValue is shown as a dash.
            Assert.Equal("1:15", 1.2583m.DurationToStr());
            Assert.Equal("1:01", (61m / 60).DurationToStr());
            Assert.Equal("-", decimal.MaxValue.DurationToStr());
            // Snapping to 15 minutes turns 1.2 h (72 minutes) into 75 minutes, that is 1.25 h.
            // decimal.MaxValue passes through unchanged.
            Assert.Equal(1.25m, InterfaceTools.SnapDuration(1.2m, 15));
            Assert.Equal(decimal.MaxValue, InterfaceTools.SnapDuration(decimal.MaxValue, 15));
        }

        [Fact]
        public void LoggedDerivedObjectIsWrittenAsItsContract()
        {
            // LogThis is given the contract type, so the derived Extra property is left out while
            // the contract's Description is written.
            var text = InterfaceTools.LogThis(new DerivedSession { Description = "log me", Extra = 7 }, typeof(SessionData));
            Assert.Contains("log me", text);
            Assert.DoesNotContain("Extra", text);
        }

        /// <summary>
        /// Adds a property unknown to SessionData, so it shows whether logging follows the given
        /// type or the runtime type.
        /// </summary>
        private class DerivedSession : SessionData
        {
            public int Extra { get; set; }
        }
    }
}
