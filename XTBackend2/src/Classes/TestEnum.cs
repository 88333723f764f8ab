using System;
using System.Collections.Generic;
using XTViewModel;
using System.Collections;
using System.Runtime.InteropServices;
using DalteRen.DataContracts;
using System.Runtime.InteropServices.CustomMarshalers;

namespace XTBackend2.Classes
{
    [ComVisible(true)]
    [Guid("AB7A3EC4-9E29-4998-A9EE-485E28A40774")]
    [ClassInterface(ClassInterfaceType.None)]
    public partial class TestEnum : BaseCOM, XTBackend2.Interfaces.ITestEnum
    {
        #region ITestEnum Members

        /// <summary>
        /// The custom marshaler turns the .NET IEnumerator into a COM IEnumVARIANT, so COM callers
        /// can enumerate the returned object with their own enumeration syntax.
        /// </summary>
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalTypeRef = typeof(EnumeratorToEnumVariantMarshaler))]
        public IEnumerator GetEnumerator()
        {
            return Enumerator;
        }

        #endregion

        /// <summary>
        /// A new list is created on every call, so each enumeration starts over and yields 1, 2 and
        /// 3.
        /// </summary>
        private IEnumerator Enumerator => new List<int> { 1, 2, 3 }.GetEnumerator();
    }
}
