using System;
using System.Runtime.InteropServices;
using XTBackend2.Interfaces;

namespace XTBackend2.Classes
{
    /// <summary>
    /// Result object returned to COM clients instead of throwing; ErrNo 0 means success.
    /// </summary>
    [ComVisible(true), Guid("BB50F872-713E-4061-98B8-40EBB4B580BC"), ClassInterface(ClassInterfaceType.None)]
    public class ErrInfo : BaseCOM, IErrInfo
    {
        # region fields
        private string _errDescr;
        private int _internalErrNo;
        private string _internalErrDescr;
        # endregion

        /// <summary>
        /// The defaults create a success result.
        /// </summary>
        public ErrInfo(int errNo = 0, string errDescr = "", int internalErrNo = 0, string internalErrDescr = "")
        {
            // ErrNo stays settable while the other fields are fixed after construction.
            ErrNo = errNo;
            _internalErrNo = internalErrNo;
            _errDescr = errDescr;
            _internalErrDescr = internalErrDescr;
        }

        /// <summary>
        /// kind of error (0 for success)
        /// </summary>
        public int ErrNo { get; set; }

        /// <summary>
        /// error description
        /// </summary>
        public string ErrDescr
        {
            get { return _errDescr; }
        }
        /// <summary>
        /// internally used error (eg directory write access denied)
        /// </summary>
        public int InternalErrNo
        {
            get { return _internalErrNo; }
        }
        /// <summary>
        /// description of internal error
        /// </summary>
        public string InternalErrDescr
        {
            get { return _internalErrDescr; }
        }

    }
}
