/*
 * Turns one day's hours record into a "DailyWork" XML element. It adds calendar attributes, the
 * hour amounts and a derived number of vacation days for the day's employee.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using XTCore.Employees;
using XTCore.Export;
using WorkCalendarInterface.DataContracts;

namespace WorkCalendarCore.Export
{
	public static class WCXmlExport
	{
		public static XElement ExportXml(this HoursDayData hours, WorkCalendarApp app)
		{
			Employee emp = Employee.GetEmployee(hours.EmployeeID);
			XElement element = new XElement("DailyWork");

			element.Add(new XAttribute("Date", hours.Date.DateToXml()));
			element.Add(new XAttribute("Day", hours.Date.Day.ToString()));

			DateTimeFormatInfo dfi = DateTimeFormatInfo.CurrentInfo;
			// The week number follows the current culture's week rule and first weekday, so the
			// same date can get different weeks on differently configured machines.
			var week = dfi.Calendar.GetWeekOfYear(hours.Date, dfi.CalendarWeekRule, dfi.FirstDayOfWeek);
			element.Add(new XAttribute("Week", week.ToString()));

			element.Add(new XAttribute("Month", hours.Date.Month.ToString()));
			element.Add(new XAttribute("Year", hours.Date.Year.ToString()));

			// DayOfWeek runs from Sunday = 0, so this writes Sunday as 1 and Saturday as 7.
			element.Add(new XAttribute("DayOfWeek", ((((Int16)(hours.Date.DayOfWeek)) + 1)).ToString()));

			element.Add(new XElement("EmployeeID", "EM" + hours.EmployeeID.ToString()));
			// The element named WorkHours carries the record's CreditHours.
			element.Add(new XElement("WorkHours", XmlExport.FloatToXml(hours.CreditHours)));
			element.Add(new XElement("DebitHours", XmlExport.FloatToXml(hours.DebitHours)));
			element.Add(new XElement("VacationHours", XmlExport.FloatToXml(hours.VacationHours)));
			element.Add(new XElement("IllHours", XmlExport.FloatToXml(hours.IllHours)));
			element.Add(new XElement("SpecialHours", XmlExport.FloatToXml(hours.SpecialHours)));

			// Half a day when vacation is at most 60% of the employee's HoursPerDay, otherwise a
			// full day. With 8 hours per day the limit is 4.8: 4 gives 0.5, 4.8 also 0.5, and 6
			// gives 1. Zero vacation gives 0.
			decimal vacDays = 0;
			if (hours.VacationHours > 0)
			{
				if (hours.VacationHours <= (emp.HoursPerDay * 0.6M))
				{
					vacDays = 0.5M;
				}
				else
				{
					vacDays = 1;
				}
			}
			element.Add(new XElement("VacationDays", XmlExport.FloatToXml(vacDays)));

			// Characters not allowed in XML are stripped from the remark before it is written.
			element.Add(new XElement("Remark", XmlExport.CleanInvalidXmlChars(hours.Remark)));

			return element;
		}
	}
}
