// Stand-in for the XT application server (only its service contracts exist): written from the clients' calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using AccountingCoreConnector;
using AccountingInterface.DataContracts;
using AccountingInterface.WcfInterfaces;
using AttachmentsCoreConnector;
using AttachmentsInterface.DataContracts;
using AttachmentsInterface.WcfIntefaces;
using BelreRia;
using BelriLio.DataContracts;
using BelriLio.WcfInterfaces;
using NodeExportCoreConnector;
using NodeExportInterface.DataContracts;
using NodeExportInterface.WcfInterfaces;
using WorkCalendarCoreConnector;
using WorkCalendarInterface.DataContracts;
using WorkCalendarInterface.WcfInterfaces;

namespace XTServer
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class AccountingService : IAccountingService
    {
        private static AccountingCoreClient A(int handle) => Sessions.Plugin<AccountingCoreClient>(handle, (p, app) => p.SetApplication(app));

        public AccountingResult DeductNode(int handle, AccountingFilter filter) => A(handle).DeductNode(filter);
        public DeductableAmount GetDeductables(int handle, AccountingFilter filter) => A(handle).GetDeductables(filter);
        public int CheckDeductLock(int handle) => A(handle).CheckDeductLock();
        public void SetDeductLock(int handle) => A(handle).SetDeductLock();
        public void ReleaseDeductLock(int handle) => A(handle).ReleaseDeductLock();
        public AccountingFilter GetFilter(int handle) => A(handle).GetFilter();
        public void SaveFilter(int handle, AccountingFilter filter) => A(handle).SaveFilter(filter);
    }

    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class AttachmentService : IAttachmentService
    {
        private static AttachmentsCoreClient A(int handle) => Sessions.Plugin<AttachmentsCoreClient>(handle, (p, app) => p.SetSessionData(app));

        public IEnumerable<AttachmentTypeData> GetAttachmentTypes(int handle) => A(handle).GetAttachmentTypes().ToList();
        public int AddAttachmentType(int handle, AttachmentTypeData attachmentType) => A(handle).AddAttachmentType(attachmentType);
        public void EditAttachmentType(int handle, AttachmentTypeData attachmentType) => A(handle).EditAttachmentType(attachmentType);
        public void DeleteAttachmentType(int handle, int attachmentTypeId) => A(handle).DeleteAttachmentType(attachmentTypeId);
        public IEnumerable<AttachmentInfoData> GetNodeAttachmentInfos(int handle, int nodeID, bool withParents) => A(handle).GetNodeAttachmentInfos(nodeID, withParents).ToList();
        public IEnumerable<AttachmentInfoData> GetEmployeeAttachmentInfos(int handle, int employeeID) => A(handle).GetEmployeeAttachmentInfos(employeeID).ToList();
        public IEnumerable<AttachmentInfoData> GetSessionAttachmentInfos(int handle, int sessionID) => A(handle).GetSessionAttachmentInfos(sessionID).ToList();
        public byte[] GetFile(int handle, int fileID) => A(handle).GetFile(fileID);
        public bool IsAvailable() => new AttachmentsCoreClient().IsAvailable();
        public int AddAttachment(int handle, AttachmentInfoData info, byte[] fileData) => A(handle).AddAttachment(info, fileData);
        public void DeleteAttachment(int handle, int attachmentID) => A(handle).DeleteAttachment(attachmentID);
        public IEnumerable<AttachmentInfoData> GetVersions(int handle, int attachmentID) => A(handle).GetVersions(attachmentID).ToList();
        public void CheckoutAttachment(int handle, int attachmentID, bool undo) => A(handle).CheckoutAttachment(attachmentID, undo);
    }

    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class NodeExportService : INodeExportService
    {
        private static NodeExportCoreClient N(int handle) => Sessions.Plugin<NodeExportCoreClient>(handle, (p, app) => p.SetApplication(app));

        public NodeExportInterface.DataContracts.ExportResult XMLExport(int handle, ExportFilter filter) => N(handle).XMLExport(filter);
        public List<ExportFilter> GetExportFilters(int handle) => N(handle).GetExportFilters().ToList();
        public void SaveExportFilter(int handle, ExportFilter filter) => N(handle).SaveExportFilter(filter);
        public void AddExportFilter(int handle, ExportFilter filter) => N(handle).AddExportFilter(filter);
        public void RemoveExportFilter(int handle, string filterName) => N(handle).RemoveExportFilter(filterName);
        public void SetActiveFilter(int handle, string filterName) => N(handle).SetActiveFilter(filterName);
    }

    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class WorkCalendarService : IWorkCalendarService
    {
        private static WorkCalendarCoreClient W(int handle) => Sessions.Plugin<WorkCalendarCoreClient>(handle, (p, app) => p.SetSessionData(app));

        public ICollection<HoursDayData> GetMonthHours(int handle, int employeeID, int year, int month) => W(handle).GetMonthHours(employeeID, year, month);
        public void SetHoliday(int handle, DateTime holiday, int repeat, string text) => W(handle).SetHoliday(holiday, repeat, text);
        public void RemoveHoliday(int handle, DateTime holiday, string text) => W(handle).RemoveHoliday(holiday, text);
        public void SetVacation(int handle, VacationData data) => W(handle).SetVacation(data);
        public void RemoveVacation(int handle, VacationData data) => W(handle).RemoveVacation(data);
        public void SetIllness(int handle, VacationData data) => W(handle).SetIllness(data);
        public void RemoveIllness(int handle, VacationData data) => W(handle).RemoveIllness(data);
        public WorkCalendarInterface.DataContracts.ExportResult ExportHours(int handle, HoursExportFilter filter) => W(handle).ExportHours(filter);
        public WorkCalendarInterface.DataContracts.ExportResult CalculateHours(int handle, HoursExportFilter filter) => W(handle).CalculateHours(filter);
        public void SaveDay(int handle, HoursDayData day) => W(handle).SaveDay(day);
        public WorkCalendarInterface.DataContracts.ExportResult SessionList(int handle, SessionListFilter filter) => W(handle).SessionList(filter);
        public void FillVacation(int handle, IEnumerable<int> empIDs, bool undo) => W(handle).FillVacation(empIDs, undo);
        public ICollection<WorkplanData> GetWorkplan(int handle, int employeeID) => W(handle).GetWorkplan(employeeID);
        public void SetWorkplan(int handle, int employeeID, IEnumerable<WorkplanData> workplan) => W(handle).SetWorkplan(employeeID, workplan);
    }

    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class FieldService : IFieldService
    {
        private static PrivoZoClient F(int handle) => Sessions.Plugin<PrivoZoClient>(handle, (p, app) => p.SetSessionData(app));

        public NodeFields GetNodeFields(int handle, int nodeID) => F(handle).GetNodeFields(nodeID);
        public void SaveNodeFields(int handle, int nodeID, NodeFields fields) => F(handle).SaveNodeFields(nodeID, fields);
    }
}
