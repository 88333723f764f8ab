// Stand-in for the XT application server (only its service contracts exist): written from the clients' calls.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using DalteRen;

namespace XTServer
{
    /// <summary>
    /// Serves the service contracts at HostHttpAddress (and HostBaseAdress where set) plus each client's suffix
    /// </summary>
    public static class Program
    {
        public static List<ServiceHost> Open()
        {
            var hosts = new List<ServiceHost>
            {
                WcfShared.WcfShared.CreateHost(typeof(XTService), typeof(XTWcfServer.Interfaces.IXTServer), SharedConst.XTAddressSuffix),
                WcfShared.WcfShared.CreateHost(typeof(PackageService), typeof(XTWcfServer.Interfaces.IPackageService), SharedConst.PackageAddressSuffix),
                WcfShared.WcfShared.CreateHost(typeof(EmployeeService), typeof(XTWcfServer.Interfaces.IEmployeeService), SharedConst.EmployeeAddressSuffix),
                WcfShared.WcfShared.CreateHost(typeof(CustomerService), typeof(XTWcfServer.Interfaces.ICustomerService), SharedConst.CustomerAddressSuffix),
                WcfShared.WcfShared.CreateHost(typeof(AccountingService), typeof(AccountingInterface.WcfInterfaces.IAccountingService), "Accounting/"),
                WcfShared.WcfShared.CreateHost(typeof(AttachmentService), typeof(AttachmentsInterface.WcfIntefaces.IAttachmentService), "Attachments/"),
                WcfShared.WcfShared.CreateHost(typeof(NodeExportService), typeof(NodeExportInterface.WcfInterfaces.INodeExportService), "NodeExport/"),
                WcfShared.WcfShared.CreateHost(typeof(WorkCalendarService), typeof(WorkCalendarInterface.WcfInterfaces.IWorkCalendarService), "WorkCalendar/"),
                WcfShared.WcfShared.CreateHost(typeof(FieldService), typeof(BelriLio.WcfInterfaces.IFieldService), BelriLio.Constants.ServiceAdressSuffix)
            };
            foreach (ServiceHost host in hosts)
            {
                host.Open();
                WcfShared.WcfShared.TraceHostReady(host, host.Description.ServiceType.Name + " ready");
            }
            // Mono: the HTTP hosts load System.Web, whose runtime, once started (EF starts it at each res://* lookup),
            // replaces the program's configuration with a web one. Start it here and keep the program's own.
            FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object own = configSystem?.GetValue(null);
            Type.GetType("System.Web.HttpRuntime, System.Web, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")?.GetProperty("AppDomainAppVirtualPath")?.GetValue(null);
            configSystem?.SetValue(null, own);
            // Mono: opening a host leaves an ambient transaction on this thread, which every later connection would join
            System.Transactions.Transaction.Current = null;
            return hosts;
        }

        public static void Main()
        {
            // the backend starts with the first call, as the in-process connector starts it (database init and
            // upgrade, licence load); without a licence file each call answers with that error
            Open();
            Console.WriteLine("XT server ready at " + ConfigurationManager.AppSettings["HostHttpAddress"]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
