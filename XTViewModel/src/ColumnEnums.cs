/*
 * Give the same column IDs several names: the package columns under two naming schemes and the
 * employee columns as constants and a small enum. Each member takes its value from
 * DalteRen.Enums.ColumnsPackage or ColumnsEmployee, so names of different sets convert by cast
 * without a lookup; PackageColumns.Client, ColumnType.CLIENT and ColumnsPackage.CUSTOMER all hold
 * one value.
 */
using DalteRen.Enums;

namespace XTViewModel.Enums
{
    /// <summary>
    /// Package column ids by the names of the package window (values of DalteRen.Enums.ColumnsPackage).
    /// </summary>
    public enum PackageColumns
    {
        /// <summary>
        /// Some names differ from their source: DueDate is TARGETDATE, CreditValue is NETCOST and
        /// CalculatedFee is CALCULATEDCOST.
        /// </summary>
        Client = (int)ColumnsPackage.CUSTOMER, StartDate = (int)ColumnsPackage.STARTDATE, DueDate = (int)ColumnsPackage.TARGETDATE,
        Description = (int)ColumnsPackage.DESCRIPTION, Employees = (int)ColumnsPackage.EMPLOYEES, Billtype = (int)ColumnsPackage.BILLTYPE,
        CostBilltype = (int)ColumnsPackage.COSTBILLTYPE, CalculatedHours = (int)ColumnsPackage.CALCHOURS, CalculatedFee = (int)ColumnsPackage.CALCULATEDCOST,
        OfferedHours = (int)ColumnsPackage.OFFEREDHOURS, OfferedFee = (int)ColumnsPackage.OFFEREDCOST, DebitHours = (int)ColumnsPackage.DEBITHOURS,
        DebitValue = (int)ColumnsPackage.DEBITCOST, CreditHours = (int)ColumnsPackage.CREDITHOURS, CreditValue = (int)ColumnsPackage.NETCOST,
        PreparedHours = (int)ColumnsPackage.PREPAREDHOURS, PreparedValue = (int)ColumnsPackage.PREPAREDCOST, BilledHours = (int)ColumnsPackage.BILLEDHOURS,
        /// <summary>
        /// The four lock columns and the two bill type columns exist only in this enum, not in
        /// ColumnType.
        /// </summary>
        BilledValue = (int)ColumnsPackage.BILLEDCOST, HoursCreditLock = (int)ColumnsPackage.CREDITLOCK, HoursDebitLock = (int)ColumnsPackage.DEBITLOCK,
        CostCreditLock = (int)ColumnsPackage.COSTCREDITLOCK, CostDebitLock = (int)ColumnsPackage.COSTDEBITLOCK
    }
}

namespace XTViewModel.PicklistUI
{
    /// <summary>
    /// Package column ids by the names of the node properties (values of DalteRen.Enums.ColumnsPackage).
    /// </summary>
    public enum ColumnType
    {
        /// <summary>
        /// Unlike PackageColumns, this set also holds GROSSCOST and leaves out bill types and
        /// locks.
        /// </summary>
        CLIENT = (int)ColumnsPackage.CUSTOMER, STARTDATE = (int)ColumnsPackage.STARTDATE, TARGETDATE = (int)ColumnsPackage.TARGETDATE,
        PACKAGEDESCRIPTION = (int)ColumnsPackage.DESCRIPTION, PACKAGE_CONTACT = (int)ColumnsPackage.EMPLOYEES,
        NODE_CALCULATED_HOURS = (int)ColumnsPackage.CALCHOURS, NODE_CALCULATED_COST = (int)ColumnsPackage.CALCULATEDCOST,
        NODE_OFFERED_HOURS = (int)ColumnsPackage.OFFEREDHOURS, NODE_OFFERED_COST = (int)ColumnsPackage.OFFEREDCOST,
        NODE_DEBIT_HOURS = (int)ColumnsPackage.DEBITHOURS, NODE_DEBITCOST = (int)ColumnsPackage.DEBITCOST, NODE_CREDIT_HOURS = (int)ColumnsPackage.CREDITHOURS,
        /// <summary>
        /// NODE_NET_COST matches PackageColumns.CreditValue, both being NETCOST.
        /// </summary>
        NODE_NET_COST = (int)ColumnsPackage.NETCOST, NODE_GROSSCOST = (int)ColumnsPackage.GROSSCOST, NODE_PREPARED_HOURS = (int)ColumnsPackage.PREPAREDHOURS,
        NODE_PREPARED_COST = (int)ColumnsPackage.PREPAREDCOST, NODE_BILLED_HOURS = (int)ColumnsPackage.BILLEDHOURS, NODE_BILLED_COST = (int)ColumnsPackage.BILLEDCOST
    }
}

namespace XTViewModel
{
    /// <summary>
    /// Staff column ids by the names of the employee grid (values of DalteRen.Enums.ColumnsEmployee).
    /// </summary>
    public static class ColumnEmployee
    {
        /// <summary>
        /// Plain int constants, usable wherever an int column ID is expected without a cast;
        /// FirstName is PRENAME, Town is PLACE and HoursPerDay is WORKINGHOURS.
        /// </summary>
        public const int Login = (int)ColumnsEmployee.LOGIN, SurName = (int)ColumnsEmployee.SURNAME, FirstName = (int)ColumnsEmployee.PRENAME,
            Initial = (int)ColumnsEmployee.INITIAL, Street = (int)ColumnsEmployee.STREET, Department = (int)ColumnsEmployee.DEPARTMENT,
            PostalCode = (int)ColumnsEmployee.POSTALCODE, Town = (int)ColumnsEmployee.PLACE, PhonePrivate = (int)ColumnsEmployee.PHONEPRIVATE,
            PhoneBusiness = (int)ColumnsEmployee.PHONEBUSINESS, FaxPrivate = (int)ColumnsEmployee.FAXPRIVATE, FaxBusiness = (int)ColumnsEmployee.FAXBUSINESS,
            MailPrivate = (int)ColumnsEmployee.EMAILPRIVATE, MailBusiness = (int)ColumnsEmployee.EMAILBUSINESS, MobilePrivate = (int)ColumnsEmployee.MOBILEPRIVATE,
            BirthDate = (int)ColumnsEmployee.BIRTHDATE, WageIntern = (int)ColumnsEmployee.WAGEINTERN, HoursPerDay = (int)ColumnsEmployee.WORKINGHOURS,
            VacationDaysPA = (int)ColumnsEmployee.VACATIONDAYSPA, VacationDaysLeft = (int)ColumnsEmployee.VACATIONDAYSLEFT,
            OvertimeAccount = (int)ColumnsEmployee.OVERTIME, OvertimeDate = (int)ColumnsEmployee.OVERTIMEDATE,
            ArchiveFlag = (int)ColumnsEmployee.ARCHIVE, Groups = (int)ColumnsEmployee.GROUPS;
    }

    /// <summary>
    /// Staff column ids of the hour account window (values of DalteRen.Enums.ColumnsEmployee).
    /// </summary>
    public enum StaffColumns
    {
        /// <summary>
        /// Same values as ColumnEmployee.OvertimeAccount and OvertimeDate, as enum members.
        /// </summary>
        OvertimeAccountID = (int)ColumnsEmployee.OVERTIME, OvertimeDateID = (int)ColumnsEmployee.OVERTIMEDATE
    }
}
