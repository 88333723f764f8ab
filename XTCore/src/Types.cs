/*
 * Static helpers for session booking: duration and currency formatting, clock access, bool
 * settings stored in XML, character de-duplication, finding a responsible package by walking
 * parents, and checking a session against the others of its day. CheckSessionHours is the main
 * rule check. With booking without time it sums Hours per UTC day; otherwise it tests the session
 * for UTC interval overlaps and an optional limit on future bookings. Types is an empty class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace XTCore
{
	public static class Tools
	{
		public enum CheckSesssionResult
		{
			OK = 0,
			TooManyHours,
			SessionOverlap,
			FutureBookingDenied
		}

		/// <summary>
		/// Keeps the first occurrence of each character in order, so "aabca" becomes "abc". The
		/// result is written back to the ref argument and also returned, and null comes back
		/// unchanged.
		/// </summary>
		public static string DeleteDoubleChars(ref string text)
		{
			if (text == null)
			{
				return text;
			}
			string ret = "";
			foreach (char c in text)
			{
				if (!ret.Contains(c))
				{
					ret = ret + c;
				}
			}
			text = ret;
			return ret;
		}

		/// <summary>
		/// Takes hours; -1 and decimal.MaxValue are sentinels shown as "-". The value is rounded to
		/// whole minutes first: 1.755 h gives 105.3, which rounds to 105 minutes, then 1.75 h, and
		/// the result is "1:45", with minutes padded to two digits.
		/// </summary>
		public static string DurationToStr(decimal duration)
		{
			if (duration == -1 || duration == decimal.MaxValue)
			{
				return "-";
			}
			decimal dur = decimal.Round(duration * 60) / 60;
			double hours = Convert.ToDouble(dur);
			double full = Math.Floor(hours);
			double decMinutes = (hours - full) * 60;
			int iHour = Convert.ToInt32(Math.Floor(full));
			int iMinute = Convert.ToInt32(Math.Round(decMinutes));
			string sMinutes = iMinute.ToString();
			while (sMinutes.Length < 2)
			{
				sMinutes = "0" + sMinutes;
			}
			return iHour.ToString() + ":" + sMinutes;
		}

		public static string DecimalToCurr(decimal amount)
		{
			// The "c" format uses the current culture's currency symbol and layout.
			return String.Format("{0:c}", amount);
		}

		public static DateTime CurrentDateTime
		{
			get { return System.DateTime.Now; }
		}

		public static DateTime CurrentUtcDateTime
		{
			get { return System.DateTime.UtcNow; }
		}

		/// <summary>
		/// Recursively collects every session linked to sessionToCheck through a chain of overlaps,
		/// then adds sessionToCheck itself. Touching intervals do not count, and the Contains check
		/// stops the recursion from looping.
		/// </summary>
		private static void AddOverlappingSessions(ICollection<Session> allSessions, ICollection<Session> overlappingSessions, Session sessionToCheck)
		{
			foreach (var sess in allSessions)
			{
				if (sess.AutoID != sessionToCheck.AutoID && !(sess.UtcEnd <= sessionToCheck.UtcStart || sess.UtcStart >= sessionToCheck.UtcEnd) && !overlappingSessions.Contains(sess))
				{
					overlappingSessions.Add(sess);
					AddOverlappingSessions(allSessions, overlappingSessions, sess);
				}
			}
			if (!overlappingSessions.Contains(sessionToCheck))
			{
				overlappingSessions.Add(sessionToCheck);
			}
		}

		/// <summary>
		/// maxHours is returned as the session's local clock span. The session itself is removed by
		/// AutoID first, so an edited session is not compared with its stored copy.
		/// </summary>
		public static CheckSesssionResult CheckSessionHours(ICollection<Session> dailySessions, Session sessionToCheck, Settings.XTSettings settings, out decimal maxHours)
		{
			CheckSesssionResult ret = CheckSesssionResult.OK;
			maxHours = Convert.ToDecimal((sessionToCheck.EndTime - sessionToCheck.StartTime).TotalHours);

			// Kick out ourselves!
			dailySessions = dailySessions.Where(x => x.AutoID != sessionToCheck.AutoID).ToList();

			if (settings.GlobalSettings.BookingWithoutTime)
			{
				decimal currentHours = dailySessions.Where(sess => sess.UtcStart.Date == sessionToCheck.UtcStart.Date).Sum(sess => sess.Hours);
				// For example, 20 hours already booked on that UTC day plus 4 new hours gives 24,
				// which exceeds 23 and returns TooManyHours.
				if ((currentHours + sessionToCheck.Hours) > 23)
				{
					ret = CheckSesssionResult.TooManyHours;
				}
			}
			else
			{
				// the algorithm: the sessions we want to hold were sorted by StartTime
				// so sessions[i].Start[i] is <= sessions[i+1].Start
				// There can be 4 cases for overlap:
				//
				//         existingTrackedTimes         |  sessionToCheck
				//                       |--------------|
				// the session starts within another one
				// any end, start between
				//        |-----------|
				//              |---------------|
				// ..................................................
				//    |------------------|          |  |----------|
				// CheckTrackTimeOverlap is executed from different points,
				// so it could be that the start time of the existing Time is equal the endTime of our sesssions
				// e.g.:
				//     existingTrackedTimes          |  sessionToCheck
				//     |----------------|------------|
				// Say it's oK
				// ..................................................
				// if these 4 cases are false, there is no overlap

				foreach (Session sess in dailySessions)
				{
					// The comparisons are strict on the touching edges, so adjacent sessions pass:
					// an existing 08:00 to 10:00 session and a checked 10:00 to 12:00 session fail
					// all four tests.
					if (sessionToCheck.UtcEnd <= sess.UtcEnd && sessionToCheck.UtcEnd > sess.UtcStart)
					{
						ret = CheckSesssionResult.SessionOverlap;
						break;
					}
					if (sessionToCheck.UtcStart >= sess.UtcStart && sessionToCheck.UtcStart < sess.UtcEnd)
					{
						ret = CheckSesssionResult.SessionOverlap;
						break;
					}
					if (sessionToCheck.UtcStart <= sess.UtcStart && sessionToCheck.UtcEnd >= sess.UtcEnd)
					{
						ret = CheckSesssionResult.SessionOverlap;
						break;
					}
					if (sessionToCheck.UtcStart > sess.UtcStart && sessionToCheck.UtcEnd < sess.UtcEnd)
					{
						ret = CheckSesssionResult.SessionOverlap;
						break;
					}
				}

				if (settings.GlobalSettings.DenyFutureBooking)
				{
					// Bookings may end up to SnapValue minutes after the current UTC time. A
					// FutureBookingDenied result replaces any overlap found above.
					var maxUtcBookTime = DateTime.UtcNow.AddMinutes(settings.SnapValue);
					if (sessionToCheck.UtcEnd > maxUtcBookTime && !settings.GlobalSettings.BookingWithoutTime)
					{
						ret = CheckSesssionResult.FutureBookingDenied;
						return ret;
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// An empty string gives 0. Any other text, null included, that int.TryParse rejects throws
		/// an ApplicationException.
		/// </summary>
		public static int IntSaveParse(this string str)
		{
			int ret;
			if (str == string.Empty)
			{
				ret = 0;
			}
			else if (!int.TryParse(str, out ret))
			{
				throw new ApplicationException(CommonStrings.Strings.Error_Conversion);
			}
			return ret;
		}

		/// <summary>
		/// Falls back to defaultVal when the element is missing or its text is not "true" or
		/// "false", in any letter case.
		/// </summary>
		public static bool ParseXMLBoolElement(this XElement root, string nodeName, bool defaultVal)
		{
			bool ret = defaultVal;
			XElement element = root.Element(nodeName);
			if (element != null)
			{
				if (bool.TryParse(element.Value, out bool mRet))
				{
					ret = mRet;
				}
			}
			return ret;
		}

		/// <summary>
		/// Stores "True" or "False", which ParseXMLBoolElement reads back. Only the first child
		/// with that name is updated; if there is none, a new element is added.
		/// </summary>
		public static void SetXMLBoolElement(this XElement root, string nodeName, bool value)
		{
			XElement element = root.Element(nodeName);
			if (element != null)
			{
				element.Value = value.ToString();
			}
			else
			{
				element = new XElement(nodeName, value.ToString());
				root.Add(element);
			}
		}

		/// <summary>
		/// Walks from the leaf up through its parents and returns the nearest node with a
		/// ResponsibleID, the leaf itself included, or null if no node in the chain has one.
		/// </summary>
		public static UserPackage GetResponsibleNode(UserPackage leafNode)
		{
			UserPackage currentNode = leafNode;
			UserPackage resNode = null;
			while (currentNode != null)
			{
				if (currentNode.ResponsibleID != null)
				{
					resNode = currentNode;
					break;
				}
				currentNode = (UserPackage)currentNode.Parent;
			}
			return resNode;
		}
	}

	class Types
	{
	}
}
