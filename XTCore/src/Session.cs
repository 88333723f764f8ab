/*
 * Session pairs a stored work-session row with the package node it belongs to, and keeps its times
 * in two forms: Date, StartTime and EndTime in the user's zone, and UtcStart and UtcEnd.
 * Constructors fill it either from a database row through AssignData or by cloning a SessionData
 * and then calling SetUtcStartEnd. Each constructor that converts times sets _node first, because
 * the user time zone is read from _node.Application.Settings. InsertIntoDB and UpdateInDB write
 * back through InternalDBUpdate, the static queries load an employee's rows over a widened date
 * window and filter them by UTC, and Validate collects rule failures instead of throwing.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using DalteRen;
using XTApplication = XTCore.XTApplication;
using XTDB = XTDatabase.XTDatabase;
using App = XTCore.XTApplication;
using DC = DalteRen.DataContracts;
using ARBSIT = XTModel.ARBSIT;
using ET = XTModel.Entities;
using EmployeeL = XTCore.Employees.Employee;

namespace XTCore
{
	public class Session : DC.SessionData, ICloneable
	{
		/// <summary>
		/// Every local/UTC conversion reads the user time zone through this node, so it must be set
		/// before SetUtcStartEnd, AssignData or InternalDBUpdate runs.
		/// </summary>
		protected UserPackage _node;
		public UserPackage Node => _node;

		/// <summary>
		/// Looked up again from EmployeeID on every access; nothing is cached.
		/// </summary>
		public EmployeeL Employee => EmployeeL.GetEmployee(EmployeeID);

		public DateTime UtcStart { get; set; }
		public DateTime UtcEnd { get; set; }

		/// <summary>
		/// Leaves _node null, so SetUtcStartEnd, Validate's node check and InternalDBUpdate have no
		/// time zone until a node is assigned.
		/// </summary>
		public Session()
		{
		}

		public Session(DC.SessionData baseObj, XTApplication app)
		{
			// The node is resolved before cloning because SetUtcStartEnd reads the time zone from
			// it.
			_node = app.GetUserPackage(baseObj.PackageID, null);
			InterfaceTools.CloneForType<DC.SessionData>(baseObj, this);
			SetUtcStartEnd();
		}

		/// <summary>
		/// PackagePath is not set here; GetDailySessions and GetPeriodSessions set it after
		/// construction.
		/// </summary>
		public Session(ARBSIT data, UserPackage node)
		{
			_node = node;
			AssignData(data);
			PackageProgress = node.Progress;
		}

		public Session(ARBSIT data, XTApplication app)
		{
			_node = app.GetUserPackage(data.ARBEITSPAKETID, null);
			AssignData(data);
			PackagePath = _node.Path.ToString();
			SetUtcStartEnd();
			PackageProgress = _node.Progress;
		}

		public Session(DC.SessionData data, UserPackage node)
		{
			InterfaceTools.CloneForType<DC.SessionData>(data, this);
			_node = node;
			SetUtcStartEnd();
		}

		public Session(int sessionID, XTApplication app)
		{
			// SingleOrDefault throws if more than one row has this id, and returns null if none
			// does.
			ARBSIT data = XTDB.GetContext().ARBSIT.Where(Sess => Sess.ARBEITSSITZUNGSID == sessionID).SingleOrDefault();
			if (data == null)
			{
				throw new ApplicationException(CommonStrings.Strings.Error_DataNotFound + " SessionID: " + sessionID.ToString());
			}
			_node = app.GetUserPackage(data.ARBEITSPAKETID, null);

			AssignData(data);
			PackageProgress = _node.Progress;
		}

		/// <summary>
		/// Times, hours and ids stay at their defaults; only the node and its progress are taken.
		/// </summary>
		public Session(UserPackage node)
		{
			_node = node;
			PackageProgress = node.Progress;
		}

		/// <summary>
		/// Joins the calendar day of Date with the time of day of StartTime and EndTime, treats
		/// both as wall-clock times in the user zone, and converts them to UTC. For example,
		/// StartTime 09:30 in a UTC+2 zone gives UtcStart 07:30 on the same day. An EndTime earlier
		/// than StartTime stays on the same day, so UtcEnd ends up before UtcStart, which Validate
		/// rejects.
		/// </summary>
		protected void SetUtcStartEnd()
		{
			DateTime date = Date.Date;
			DateTime mdate2 = date.Date.Add(StartTime.TimeOfDay);
			// The kind is cleared because TimeZoneInfo.ConvertTime with an explicit source zone
			// throws for a Local or Utc kind that does not match that zone.
			DateTime start = DateTime.SpecifyKind(mdate2, DateTimeKind.Unspecified);

			date = Date.Date;
			mdate2 = date.Date.Add(EndTime.TimeOfDay);
			DateTime end = DateTime.SpecifyKind(mdate2, DateTimeKind.Unspecified);

			TimeZoneInfo timeZone = _node.Application.Settings.UserTimeZone;
			UtcStart = TimeZoneInfo.ConvertTime(start, timeZone, TimeZoneInfo.Utc);
			UtcEnd = TimeZoneInfo.ConvertTime(end, timeZone, TimeZoneInfo.Utc);
		}

		/// <summary>
		/// The node must be stored before InternalDBUpdate runs, since that method reads the time
		/// zone from it. AutoID only holds the new row's key after SaveChanges has assigned it.
		/// </summary>
		public void InsertIntoDB(UserPackage node, EmployeeL user, ET ent = null)
		{
			if (ent == null)
			{
				ent = XTDB.GetContext();
			}

			ARBSIT data = new ARBSIT();

			data.ARBEITSPAKETID = node.AutoID;
			data.BEARBEITERID = user.AutoID;
			data.ABZURECHNEN = "N";
			_node = node;
			InternalDBUpdate(data);

			EmployeeID = user.AutoID;

			ent.ARBSIT.Add(data);
			ent.SaveChanges();
			AutoID = data.ARBEITSSITZUNGSID;
		}

		/// <summary>
		/// Reloads the row by AutoID, overwrites its time and text fields through InternalDBUpdate
		/// and always saves, even on a context passed in by the caller.
		/// </summary>
		public void UpdateInDB(ET ent = null)
		{
			if (ent == null)
			{
				ent = XTDB.GetContext();
			}

			ARBSIT data = ent.ARBSIT.Where(session => session.ARBEITSSITZUNGSID == AutoID).FirstOrDefault();
			if (data == null)
			{
				throw new ApplicationException(CommonStrings.Strings.Error_DataNotFound + " SessionID: " + AutoID.ToString());
			}
			InternalDBUpdate(data);

			ent.SaveChanges();
		}

		/// <summary>
		/// Prefers the UTC columns when UTC_START is present. Otherwise it reads DATUM plus
		/// STARTZEIT/ENDZEIT as times in Constants.DefaultSessionTimeZone. Either way it derives
		/// the user-zone and UTC forms.
		/// </summary>
		private void AssignData(ARBSIT data)
		{
			AutoID = data.ARBEITSSITZUNGSID;
			TimeZoneInfo timeZone = _node.Application.Settings.UserTimeZone;
			if (data.UTC_START.HasValue)
			{
				UtcStart = data.UTC_START.GetValueOrDefault();
				// If UTC_END is null while UTC_START is set, UtcEnd becomes DateTime.MinValue.
				UtcEnd = data.UTC_END.GetValueOrDefault();
				// Date is the user-zone day of the start, so it can differ from the stored DATUM.
				Date = TimeZoneInfo.ConvertTime(UtcStart, TimeZoneInfo.Utc, timeZone).Date;
				StartTime = TimeZoneInfo.ConvertTime(UtcStart, TimeZoneInfo.Utc, timeZone);
				EndTime = TimeZoneInfo.ConvertTime(UtcEnd, TimeZoneInfo.Utc, timeZone);
			}
			else
			{
				{
					var mdate = TimeZoneInfo.ConvertTime(
						data.DATUM.Date + data.STARTZEIT,
						Constants.DefaultSessionTimeZone,
						timeZone);
					Date = mdate.Date;
				}
				StartTime = TimeZoneInfo.ConvertTime(
					data.DATUM.Date + data.STARTZEIT,
					Constants.DefaultSessionTimeZone,
					timeZone);
				// A null ENDZEIT yields midnight at the start of DATUM. Both start and end use the
				// same DATUM, so an end after midnight is not represented.
				EndTime = TimeZoneInfo.ConvertTime(
					data.DATUM.Date + data.ENDZEIT.GetValueOrDefault(),
					Constants.DefaultSessionTimeZone,
					timeZone);
				UtcStart = TimeZoneInfo.ConvertTime(
					data.DATUM.Date + data.STARTZEIT,
					Constants.DefaultSessionTimeZone,
					TimeZoneInfo.Utc);
				UtcEnd = TimeZoneInfo.ConvertTime(
					data.DATUM.Date + data.ENDZEIT.GetValueOrDefault(),
					Constants.DefaultSessionTimeZone,
					TimeZoneInfo.Utc);
			}
			Hours = data.STUNDEN.GetValueOrDefault();
			Pause = data.PAUSE.GetValueOrDefault();
			Description = data.KURZBESCHREIBUNG;
			Memo = XTDB.ConvertNullToEmpty(data.MEMO);
			WageIntern = data.STUNDENSATZINTERN.GetValueOrDefault();
			WageExtern = data.STUNDENSATZEXTERN.GetValueOrDefault();
			EmployeeID = data.BEARBEITERID.GetValueOrDefault();
			PackageID = data.ARBEITSPAKETID;
		}

		/// <summary>
		/// Loads the employee's rows whose DATUM lies within one day either side of the user-local
		/// date of utcTime. It keeps sessions lying wholly within 24 hours either side of utcTime
		/// and returns them sorted by UtcStart. Note that utcMin holds the upper bound and utcMax
		/// the lower; for utcTime at 12:00, a session is kept if it starts at or after 12:00 the
		/// day before and ends by 12:00 the day after.
		/// </summary>
		public static System.Collections.Generic.ICollection<Session> GetDailySessions(XTApplication application, DateTime utcTime, int employeeID = -1)
		{
			ET entity = XTDB.GetContext();
			var localTime = TimeZoneInfo.ConvertTime(utcTime, TimeZoneInfo.Utc, application.Settings.UserTimeZone);
			var utcMin = utcTime.AddHours(24);
			var utcMax = utcTime.AddHours(-24);
			var userMinDate = localTime.Date.AddDays(-1);
			var userMaxDate = localTime.Date.AddDays(1);
			// -1 stands for the logged-in user.
			if (employeeID == -1)
			{
				employeeID = application.LoginUser.AutoID;
			}

			// DATUM is a default-zone date, so this filter is only a coarse pre-selection; the
			// exact UTC check runs in memory below.
			var query = entity.ARBSIT.Where(s => s.MITARBEI.MITARBEITERID == employeeID
				&& s.DATUM >= userMinDate && s.DATUM <= userMaxDate);

			var sessions = new System.Collections.Generic.List<Session>();
			foreach (var session in query)
			{
				var node = application.GetUserPackage(session.ARBEITSPAKETID, null);
				Session sess = new Session(session, node);
				sess.PackagePath = node.Path.ToString();
				if (sess.UtcStart >= utcMax && sess.UtcEnd <= utcMin)
				{
					sessions.Add(sess);
				}
			}
			return sessions.OrderBy(sess => sess.UtcStart).ToList();
		}

		/// <summary>
		/// Same pattern as GetDailySessions. The DATUM window starts one day before utcStart's
		/// date, its upper end is compared with utcEnd directly, and only sessions wholly inside
		/// utcStart to utcEnd are kept.
		/// </summary>
		public static System.Collections.Generic.ICollection<Session> GetPeriodSessions(XTApplication application, DateTime utcStart, DateTime utcEnd, int employeeID)
		{
			ET entity = XTDB.GetContext();
			if (employeeID == -1)
			{
				employeeID = application.LoginUser.AutoID;
			}
			var minDate = utcStart.Date.AddDays(-1);
			var query = entity.ARBSIT.Where(s => s.MITARBEI.MITARBEITERID == employeeID
				&& (s.DATUM >= minDate && s.DATUM <= utcEnd));

			var sessions = new System.Collections.Generic.List<Session>();
			foreach (var session in query)
			{
				var node = application.GetUserPackage(session.ARBEITSPAKETID, null);
				Session sess = new Session(session, node);
				sess.PackagePath = node.Path.ToString();
				if (sess.UtcStart >= utcStart && sess.UtcEnd <= utcEnd)
				{
					sessions.Add(sess);
				}
			}
			return sessions.OrderBy(sess => sess.UtcStart).ToList();
		}

		/// <summary>
		/// The copy is shallow, so the clone and the original share the same node reference.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Converts StartTime and EndTime from the user zone into the default session zone for the
		/// DATUM/STARTZEIT/ENDZEIT columns, and into UTC for the UTC columns. The UtcStart/UtcEnd
		/// properties and the package and employee ids are not touched here.
		/// </summary>
		protected void InternalDBUpdate(ARBSIT data)
		{
			TimeZoneInfo timeZone = _node.Application.Settings.UserTimeZone;

			// ConvertTime with an explicit source zone rejects Local-kind values unless that zone
			// is Local, so the kind is cleared first.
			if (StartTime.Kind == DateTimeKind.Local)
			{
				StartTime = DateTime.SpecifyKind(StartTime, DateTimeKind.Unspecified);
			}
			if (EndTime.Kind == DateTimeKind.Local)
			{
				EndTime = DateTime.SpecifyKind(EndTime, DateTimeKind.Unspecified);
			}
			data.STARTZEIT = TimeZoneInfo.ConvertTime(StartTime, timeZone, Constants.DefaultSessionTimeZone).TimeOfDay;
			data.ENDZEIT = TimeZoneInfo.ConvertTime(EndTime, timeZone, Constants.DefaultSessionTimeZone).TimeOfDay;
			// DATUM comes from the converted start, so a session is filed under the default-zone
			// day on which it starts.
			data.DATUM = TimeZoneInfo.ConvertTime(StartTime, timeZone, Constants.DefaultSessionTimeZone).Date;
			data.UTC_START = TimeZoneInfo.ConvertTime(StartTime, timeZone, TimeZoneInfo.Utc);
			data.UTC_END = TimeZoneInfo.ConvertTime(EndTime, timeZone, TimeZoneInfo.Utc);
			data.STUNDEN = Hours;
			data.PAUSE = Pause;
			data.KURZBESCHREIBUNG = Description;
			data.MEMO = Memo;
			data.STUNDENSATZINTERN = WageIntern;
			data.STUNDENSATZEXTERN = WageExtern;
			data.BERECHNEN = "Y";
			data.PRIVAT = "N";
		}

		/// <summary>
		/// Changes the package on both the row and this object. It saves only when it created its
		/// own context; with a passed context, the caller must call SaveChanges.
		/// </summary>
		public void MoveTo(UserPackage targetNode, ET ent)
		{
			bool existSelfContext = ent == null;
			if (ent == null)
			{
				ent = XTDB.GetContext();
			}
			ARBSIT data = ent.ARBSIT.Where(session => session.ARBEITSSITZUNGSID == AutoID).FirstOrDefault();
			if (data == null)
			{
				throw new ApplicationException(CommonStrings.Strings.Error_DataNotFound + " SessionID: " + AutoID.ToString());
			}
			data.ARBEITSPAKETID = targetNode.AutoID;
			_node = targetNode;
			PackageID = targetNode.AutoID;
			if (existSelfContext)
			{
				ent.SaveChanges();
			}
		}

		/// <summary>
		/// Every check runs and adds its own entry, so the same duration error can appear several
		/// times.
		/// </summary>
		public System.Collections.Generic.IEnumerable<ValidationResult> Validate()
		{
			var results = new System.Collections.Generic.List<ValidationResult>();

			// End must be after start
			if (UtcEnd <= UtcStart)
			{
				results.Add(new ValidationResult(CommonStrings.Strings.Error_SessionInvalidTimestamps));
			}

			// Check that session is in range of date +- 1 day
			if (Math.Abs((UtcStart.Date - Date.Date).TotalDays) > 1.1)
			{
				results.Add(new ValidationResult(CommonStrings.Strings.Error_SessionInvalidDate));
			}

			// The local span and the UTC span must agree within 1e-6 hours. A session crossing a
			// DST change differs: local 01:00 to 04:00 on a spring-forward night spans 3 hours
			// locally but 2 in UTC.
			if (InterfaceTools.CompareFloat((UtcStart - UtcEnd).TotalHours, (StartTime - EndTime).TotalHours, 0.000001) != 0)
			{
				results.Add(new ValidationResult(CommonStrings.Strings.Error_SessionInvalidDuration));
			}

			// No negative pause
			if (Pause < 0)
			{
				results.Add(new ValidationResult(CommonStrings.Strings.Error_SessionInvalidPause));
			}

			if (Hours < 0 || (Hours + Pause) > 24)
			{
				results.Add(new ValidationResult(CommonStrings.Strings.Error_SessionInvalidDuration));
			}

			if ((UtcEnd - UtcStart).TotalHours > 24)
			{
				results.Add(new ValidationResult(CommonStrings.Strings.Error_SessionInvalidDuration));
			}

			if (InterfaceTools.CompareFloat((decimal)(UtcEnd - UtcStart).TotalHours, (Hours + Pause), 0.001m) == 1)
			{
				results.Add(new ValidationResult(CommonStrings.Strings.Error_SessionInvalidDuration));
			}

			// Must have employee set
			if (EmployeeID < 0)
			{
				results.Add(new ValidationResult(CommonStrings.Strings.Error_InvalidEmployee));
			}

			// Description must not contain invalid characters
			if (!InterfaceTools.IsDescriptionValid(Description))
			{
				results.Add(
					new ValidationResult(
						CommonStrings.Strings.Caption_Description + ": "
						+ CommonStrings.Strings.Error_InvalidChar
						+ "(" + InterfaceTools.GetInvalidDescriptionChars(Description) + ")",
					new string[] { CommonStrings.Strings.Caption_Description }));
			}

			// Memo must not contain invalid characters
			if (!InterfaceTools.IsMemoValid(Memo))
			{
				results.Add(
					new ValidationResult(
						CommonStrings.Strings.Caption_Memo + ": "
						+ CommonStrings.Strings.Error_InvalidChar
						+ "(" + InterfaceTools.GetInvalidDescriptionChars(Memo) + ")",
					new string[] { CommonStrings.Strings.Caption_Memo }));
			}

			// Check Start/End Time against duration if a valid node was specified
			if (Node?.Application != null)
			{
				if (!Node.Application.Settings.BookingWithoutTime)
				{
					if (InterfaceTools.CompareFloat(Convert.ToDecimal((UtcEnd - UtcStart).TotalHours), (Pause + Hours), 0.001m) != 0)
					{
						results.Add(new ValidationResult(CommonStrings.Strings.Error_SessionInvalidDuration));
					}
				}
			}
			return results;
		}
	}
}
