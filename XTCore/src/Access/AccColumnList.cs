/*
 * Holds one employee's rights on one table as read from the access records: the letters of the
 * table row and a visible flag for each column. Subclasses fill items and then call LoadData. The
 * HasXAccess properties combine the table letters with full access and with the global supervisor
 * right. GetDataContract and ApplyDataContract move the rights to and from AccessEntityData, and
 * SaveChanges writes them back as ZUGRIFFE rows and refreshes the records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalteRen.DataContracts;
using XTModel;

namespace XTCore.Access
{
	/// <summary>
	/// An employee's rights on one table: the table row of ZUGRIFFE (TABLEID = table, SPALTENID = 0,
	/// FIELDID = 0) holds the right letters, one row per column (SPALTENID = column) holds whether
	/// the column is visible ("L") or hidden (""); a column without a row is visible.
	/// </summary>
	public abstract class AccColumnList
	{
		protected List<AccColumn> items = new List<AccColumn>();
		protected AccessControl _accControl;
		protected readonly int _tableID;
		/// <summary>Right letters of the table row (Constants.ACC_*).</summary>
		public string tableAccess = string.Empty;

		protected AccColumnList(int tableID, AccessControl accControl)
		{
			_tableID = tableID;
			_accControl = accControl;
		}

		/// <summary>The letter that grants adding; the package tree uses ACC_EXPANDTREE for it.</summary>
		protected virtual char AddCode { get { return Constants.ACC_ADD; } }

		public AccColumn this[int columnID]
		{
			// Single throws when no column, or more than one column, has the id.
			get { return items.Single(c => c.ColumnID == columnID); }
		}

		protected void LoadData()
		{
			// Records with a null SPALTENID are skipped, so they affect neither the table letters
			// nor the column flags.
			var records = _accControl.GetRecords().Where(r => r.TABLEID == _tableID && r.FIELDID == 0 && r.SPALTENID.HasValue).ToList();
			// Without a table row the letters are empty, so only the global supervisor right
			// grants anything.
			tableAccess = records.Where(r => r.SPALTENID == 0).Select(r => r.TYP).FirstOrDefault() ?? string.Empty;
			foreach (var col in items)
			{
				var rec = records.FirstOrDefault(r => r.SPALTENID == col.ColumnID);
				// A column with a row is visible only when its TYP holds the read letter; a null
				// or empty TYP hides it.
				col.Enabled = rec == null || (rec.TYP ?? string.Empty).Contains(Constants.ACC_READ);
			}
		}

		protected bool HasCode(char code)
		{
			// The full-access letter or the global supervisor letter grants every code, so
			// HasDeleteAccess is true for a table row that holds only ACC_FULL.
			return tableAccess.Contains(code) || tableAccess.Contains(Constants.ACC_FULL) || (_accControl.GlobalRights ?? string.Empty).Contains(Constants.ACC_SUPERVISOR);
		}

		public bool HasReadAccess { get { return HasCode(Constants.ACC_READ); } }
		public bool HasEditAccess { get { return HasCode(Constants.ACC_EDIT); } }
		public bool HasAddAccess { get { return HasCode(AddCode); } }
		public bool HasDeleteAccess { get { return HasCode(Constants.ACC_DELETE); } }

		public AccessEntityData GetDataContract()
		{
			var data = new AccessEntityData
			{
				HasReadAccess = HasReadAccess,
				HasEditAccess = HasEditAccess,
				HasAddAccess = HasAddAccess,
				HasDeleteAccess = HasDeleteAccess,
				HasFullAccess = HasCode(Constants.ACC_FULL),
				HasTreeAccess = tableAccess.Contains(Constants.ACC_TREE),
				IsReadChangeable = true,
				IsEditChangeable = true,
				IsAddChangeable = true,
				IsDeleteChangeable = true,
				IsFullChangeable = true,
				IsTreeChangeable = true,
				UserID = (int)_accControl.UserID
			};
			foreach (var col in items)
				data.Columns.Add(new AccessColumData { DisplayName = col.DisplayName, FieldName = col.FieldName, ColumnID = col.ColumnID, Enabled = col.Enabled });
			return data;
		}

		private void SetCode(char code, bool access)
		{
			// Removes every occurrence of the letter and appends it once when granted, so a letter
			// granted twice still appears once and a revoked letter disappears entirely.
			tableAccess = tableAccess.Replace(code.ToString(), string.Empty) + (access ? code.ToString() : string.Empty);
		}

		public void ApplyDataContract(AccessEntityData data)
		{
			SetCode(Constants.ACC_READ, data.HasReadAccess);
			SetCode(Constants.ACC_EDIT, data.HasEditAccess);
			SetCode(AddCode, data.HasAddAccess);
			SetCode(Constants.ACC_DELETE, data.HasDeleteAccess);
			SetCode(Constants.ACC_FULL, data.HasFullAccess);
			SetCode(Constants.ACC_TREE, data.HasTreeAccess);
			foreach (var colData in data.Columns)
			{
				// Columns in the contract with no matching item are ignored.
				var col = items.FirstOrDefault(c => c.ColumnID == colData.ColumnID);
				if (col != null)
					col.Enabled = colData.Enabled;
			}
		}

		private void WriteRow(Entities ctx, List<ZUGRIFFE> rows, int columnID, string typ)
		{
			var row = rows.FirstOrDefault(r => r.SPALTENID == columnID);
			if (row == null)
			{
				// A missing row is created for this employee with FIELDID 0 and the column's id;
				// the cache entry is updated for new and existing rows alike.
				row = new ZUGRIFFE { MITARBEITERID = (int)_accControl.UserID, TABLEID = _tableID, FIELDID = 0, SPALTENID = (short)columnID };
				ctx.ZUGRIFFE.Add(row);
			}
			row.TYP = typ;
			AccessCache.Instance.UpdateEntry(row);
		}

		public void SaveChanges()
		{
			var ctx = XTDatabase.XTDatabase.GetContext();
			var userID = (int)_accControl.UserID;
			var rows = ctx.ZUGRIFFE.Where(r => r.MITARBEITERID == userID && r.TABLEID == _tableID && r.FIELDID == 0).ToList();
			WriteRow(ctx, rows, 0, tableAccess);
			foreach (var col in items)
			{
				// A visible column is written only if it already has a row, because a column
				// without a row already counts as visible. A hidden column always gets a row with
				// an empty TYP.
				if (!col.Enabled || rows.Any(r => r.SPALTENID == col.ColumnID))
					WriteRow(ctx, rows, col.ColumnID, col.Enabled ? Constants.ACC_READ.ToString() : string.Empty);
			}
			ctx.SaveChanges();
			// Refreshes the AccessControl's records once the rows are saved.
			_accControl.RefreshRecords();
		}
	}
}
