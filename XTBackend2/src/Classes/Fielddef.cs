/*
 * COM-visible field-definition type whose four read-only properties all throw
 * NotSupportedException when read, so it carries no data of its own.
 */
using System;
using System.Runtime.InteropServices;
using XTBackend2.Helper;
using DalteRen.DataContracts;
using XTViewModel.VMCommand;
using XTViewModel;

namespace XTBackend2.Classes
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("067A52FF-2389-4699-AD30-1795C29162D9")]
    [ComVisible(true)]
    public class FieldDef : Interfaces.IFieldDef
    {
        #region "-- Eigenschaften --"

        public int Number
        {
            get { throw new NotSupportedException(); }
        }

        public string Title
        {
            get { throw new NotSupportedException(); }
        }

        public string ExportTitle
        {
            get { throw new NotSupportedException(); }
        }

        public int Lines
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region "-- Funktionen --"
        #endregion
    }


}
