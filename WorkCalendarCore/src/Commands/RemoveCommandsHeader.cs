/*
 * Gives the illness and vacation removal commands their captions; neither command can be undone,
 * since both Undo methods throw NotSupportedException.
 */
using System;

namespace WorkCalendarCore.Commands
{
	public partial class RemoveIllnessCommand
	{
		public string Header
		{
			get { return WorkCalendarStrings.Strings.Caption_RemoveIllness; }
		}

		public void Undo()
		{
			throw new NotSupportedException();
		}
	}

	public partial class RemoveVacationCommand
	{
		public string Header
		{
			get { return WorkCalendarStrings.Strings.Caption_RemoveVacation; }
		}

		public void Undo()
		{
			throw new NotSupportedException();
		}
	}
}
