namespace XTCore.Access
{
	/// <summary>
	/// One column of an access list; Enabled says whether the employee may see the column.
	/// </summary>
	public class AccColumn
	{
		public AccColumnList Owner { get; private set; }
		public string DisplayName { get; private set; }
		public string FieldName { get; private set; }
		public int ColumnID { get; private set; }
		public bool Enabled { get; set; }

		public AccColumn(AccColumnList owner, string displayName, string fieldName, int columnID)
		{
			Owner = owner;
			DisplayName = displayName;
			FieldName = fieldName;
			ColumnID = columnID;
			Enabled = true;
		}
	}
}
