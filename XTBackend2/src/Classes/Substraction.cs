/*
 * Exposes one substraction to COM clients as a plain record of date, hours, description and memo,
 * stored through auto-properties.
 */
using System;
using System.Runtime.InteropServices;
using DalteRen.DataContracts;
using XTViewModel;
using XTBackend2.Interfaces;

namespace XTBackend2.Classes
{
    [ComVisible(true)]
    [Guid("F8FA0C9C-68B5-4CCB-94D4-0F1E5651035F")]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class Substraction : ISubstraction
    {
        public DateTime Date { get; set; }
        /// <summary>
        /// Stored exactly as set; nothing here limits sign or range.
        /// </summary>
        public double Hours { get; set; }
        public string Description { get; set; }
        public string Memo { get; set; }
    }
}
