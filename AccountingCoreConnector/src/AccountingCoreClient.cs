/*
 * Forwards each IAccountingMethods call unchanged to the AccountingApp that
 * AccountingApp.GetInstance returns for the stored XTApplication. Every other call reads _app
 * through ACApp, so SetApplication sets the application they all use.
 */
using AccountingInterface;
using AccountingInterface.DataContracts;

using AccountingCore;
using XTCore;

namespace AccountingCoreConnector
{
    public class AccountingCoreClient : IAccountingMethods
    {
        protected XTApplication _app;

        protected AccountingApp ACApp
        {
            get
            {
                // Looked up again on every access rather than cached, so each call uses whatever
                // _app holds at that moment.
                return AccountingApp.GetInstance(_app);
            }
        }

        public int CheckDeductLock()
        {
            return ACApp.CheckDeductLock();
        }

        public AccountingResult DeductNode(AccountingFilter filter)
        {
            return ACApp.PerformDeduct(filter);
        }

        public DeductableAmount GetDeductables(AccountingFilter filter)
        {
            return ACApp.GetDeductable(filter);
        }

        public AccountingFilter GetFilter()
        {
            return ACApp.GetFilter();
        }

        public void ReleaseDeductLock()
        {
            ACApp.ReleaseDeductLock();
        }

        public void SaveFilter(AccountingFilter filter)
        {
            ACApp.SaveFilter(filter);
        }

        public void SetApplication(object app)
        {
            // The as cast leaves _app null, without throwing, when app is not an XTApplication.
            _app = app as XTApplication;
        }

        public void SetDeductLock()
        {
            ACApp.SetDeductLock();
        }
    }
}
