/*
 * Sets up the attachment database once per process and keeps one AttachmentsApp per XTApplication,
 * which reads attachment records and stored file bytes and decides edit rights. Init builds the
 * entity connection string from application settings and hands it to AttachmentsDatabase;
 * IsAvailable and GetInstance both call it, so whichever runs first does the setup. Node, employee
 * and session lists come from the XTDatabase context and keep only rows whose ISNEWEST is "Y".
 * File bytes live in the separate attachments context, and CompressData and DecompressData are
 * shared with the command classes that write them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Mapping;
using System.Diagnostics;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Authentication.ExtendedProtection;
using System.Windows;
using AttachmentsCore.Classes;
using AttachmentsDB;
using AttachmentsInterface.DataContracts;
using XTCore;
using XTCore.Access;
using XTCore.Settings;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using XTModel;
using Entities = XTModel.Entities;

namespace AttachmentsCore
{
    public class AttachmentsApp
    {
        #region declarations
        /// <summary>
        /// Set before any setup step runs, so Init does its work at most once even when it returns
        /// early; nothing in this class resets it.
        /// </summary>
        protected static bool staticInitDone = false;
        /// <summary>
        /// Instances keyed by the XTApplication's hash code; GetInstance adds entries and
        /// RemoveInstance drops them.
        /// </summary>
        protected static Dictionary<int, AttachmentsApp> _appStore = new Dictionary<int, AttachmentsApp>();
        private XTApplication _xtApp;
        private static bool _isAvailable = false;

        /// <summary>
        /// Reading this runs Init first, so callers can test availability without calling Init
        /// themselves.
        /// </summary>
        public static bool IsAvailable
        {
            get
            {
                Init();
                return _isAvailable;
            }
        }
        #endregion
        public XTApplication XTApp
        {
            get { return _xtApp; }
        }

        /// <summary>
        /// The metadata and provider parts come from the AttachmentEntities connection string, or
        /// the built-in one when that is missing or empty. Its provider connection string is then
        /// replaced with one built from settings: database path, user name (a built-in default when
        /// DBUser is blank), password from XTSettings, a 10-second timeout, and optional embedded
        /// and no-pooling parts.
        /// </summary>
        public static void Init()
        {
            if (!staticInitDone)
                staticInitDone = true;
            else
                return;

            string dbPath = GetAttachmentDbPath();
            // A missing AttachmentDatabasePath setting leaves _isAvailable false, and because
            // staticInitDone is already set, later calls do not retry.
            if (dbPath == null)
            {
                Trace.TraceInformation("Attachments module not initialized. No valid attachments DB path");
                return;
            }

            string connString = ConfigurationManager.ConnectionStrings["AttachmentEntities"]?.ConnectionString;

            if (String.IsNullOrEmpty(connString))
            {
                connString =
                    "metadata=res://*/AttachmentsContext.csdl|res://*/AttachmentsContext.ssdl|res://*/AttachmentsContext.msl;provider=FirebirdSql.Data.FirebirdClient;provider connection string=\"data source=localhost;initial catalog=C:\\Projekte\\ProjektXT\\Datenbank\\XTFILES.GDB;user id=PROJEKTXT\"";
            }

            EntityConnectionStringBuilder strBulder = new EntityConnectionStringBuilder(connString);


            bool isEmbedded = false;
            // A missing setting or any value that does not parse as a boolean counts as not
            // embedded.
            if (!bool.TryParse(ConfigurationManager.AppSettings["DBEmbedded"], out isEmbedded))
                isEmbedded = false;

            string userName = "PROJEKTXT";
            if (!String.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["DBUser"]))
                userName = ConfigurationManager.AppSettings["DBUser"];

            string password = XTSettings.GetDbPassword();
            string provConnString = "character set=UTF8;Database=" + dbPath +
                                    ";user id=" + userName + ";password=" + password;

            provConnString += ";Connection Timeout=10";

            if (isEmbedded)
                provConnString += ";ServerType=1";

            string disablePoolingStr = ConfigurationManager.AppSettings["DisableConnectionPooling"];
            // Only "true" in any letter case turns pooling off; for example "TRUE" does, "1" does
            // not.
            if (!String.IsNullOrWhiteSpace(disablePoolingStr) && disablePoolingStr.ToLower() == "true")
            {
                provConnString += ";Pooling=false";
            }

            strBulder.ProviderConnectionString = provConnString;

            // The password is replaced with asterisks before the string goes to the trace output.
            string connInfo = provConnString.Replace(password, "*****");

            Trace.TraceInformation("Perform attachment module init with connectionstring: " + connInfo);
            AttachmentsDatabase.Init(strBulder.ConnectionString);
            _isAvailable = true;
        }

        /// <summary>
        /// Deflates inData at the default level into a new array. finish() has to run before
        /// ToArray; until then the last compressed bytes and the stream trailer are still buffered
        /// and the array would be incomplete.
        /// </summary>
        public static void CompressData(byte[] inData,  out byte[] outData) {
            using (var outMemoryStream = new System.IO.MemoryStream())
            using (var zipStream = new zlib.ZOutputStream(outMemoryStream, zlib.zlibConst.Z_DEFAULT_COMPRESSION))
            using (var inMemoryStream = new System.IO.MemoryStream(inData)) {
                CopyStream(inMemoryStream, zipStream);
                zipStream.finish();
                outData = outMemoryStream.ToArray();
            }
        }

        /// <summary>
        /// Same path as CompressData, but a ZOutputStream built without a level inflates what is
        /// written to it, so outData holds the original bytes. GetFile catches ZStreamException
        /// from this call.
        /// </summary>
        public static void DecompressData(byte[] inData, out byte[] outData) {
            using (var outMemoryStream = new System.IO.MemoryStream())
            using (var zipStream = new zlib.ZOutputStream(outMemoryStream))
            using (var inMemoryStream = new System.IO.MemoryStream(inData)) {
                CopyStream(inMemoryStream, zipStream);
                zipStream.finish();
                outData = outMemoryStream.ToArray();
            }
        }

        /// <summary>
        /// Read may return fewer bytes than asked, so only len bytes are written each round; the
        /// loop ends when Read returns 0.
        /// </summary>
        public static void CopyStream(System.IO.Stream input, System.IO.Stream output) {
            byte[] buffer = new byte[20000];
            int len;
            while ((len = input.Read(buffer, 0, 20000)) > 0) {
                output.Write(buffer, 0, len);
            }
            output.Flush();
        }

        private static string GetAttachmentDbPath()
        {
            return ConfigurationManager.AppSettings["AttachmentDatabasePath"];
        }

        public AttachmentsApp(XTApplication xtApp)
        {
            _xtApp = xtApp;
        }

        /// <summary>
        /// Repeated calls with the same application return the same instance until RemoveInstance
        /// drops it; Init runs before a new instance is stored.
        /// </summary>
        public static AttachmentsApp GetInstance(XTApplication xtApp)
        {
            if (!_appStore.ContainsKey(xtApp.GetHashCode()))
            {
                var app = new AttachmentsApp(xtApp);
                Init();
                _appStore.Add(xtApp.GetHashCode(), app);
            }

            return _appStore[xtApp.GetHashCode()];
        }

        public static void RemoveInstance(XTApplication xtApp)
        {
            if (_appStore.ContainsKey(xtApp.GetHashCode()))
                _appStore.Remove(xtApp.GetHashCode());
        }

        /// <summary>
        /// Adds the newest attachments of this package node, then, when withParent is set, of each
        /// parent until a root is reached; a node two levels below the root adds its own, its
        /// parent's and the root's, in that order.
        /// </summary>
        private void FillNodeAttachmentList(UserPackage node, bool withParent, List<AttachmentInfoData> list, Entities context)
        {
            int tableID = InterfaceTools.DataTypeToTableID(DataType.Package);

            List<ATTACHMENT> atts = context.ATTACHMENT.Where(att => att.TABLEID == tableID && att.DATAID == node.AutoID && att.ISNEWEST == "Y").ToList();

            list.AddRange(atts.Select(d => new AttachmentInfo(d)).Select(ai => ai.Clone()));

            if (withParent && !node.IsRoot)
                FillNodeAttachmentList(node.Parent, withParent, list, context);
        }

        /// <summary>
        /// Read access is checked on the start node; without it the result is an empty list.
        /// </summary>
        public IEnumerable<AttachmentInfoData> GetNodeAttachments(int nodeID, bool withParent)
        {
            List<AttachmentInfoData> result = new List<AttachmentInfoData>();

            Entities ctx = XTDatabase.XTDatabase.GetContext();

            UserPackage startNode = _xtApp.GetUserPackage(nodeID);
            if (startNode.AccDescriptor.HasReadAccess()) {
                FillNodeAttachmentList(startNode, withParent, result, ctx);
            }

            return result;
        }

        /// <summary>
        /// Empty when the login user lacks read access to staff columns; otherwise the newest
        /// attachments stored for this employee ID.
        /// </summary>
        public IEnumerable<AttachmentInfoData> GetEmployeeAttachments(int employeeID)
        {
            List<AttachmentInfoData> result = new List<AttachmentInfoData>();
            Entities ctx = XTDatabase.XTDatabase.GetContext();

            if (!XTApp.Access.StaffColumns.HasReadAccess)
                return Enumerable.Empty<AttachmentInfo>();
            int tableID = InterfaceTools.DataTypeToTableID(DataType.Employee);

            List<ATTACHMENT> atts = ctx.ATTACHMENT.Where(att => att.TABLEID == tableID && att.DATAID == employeeID && att.ISNEWEST == "Y").ToList();

            result.AddRange(atts.Select(d => new AttachmentInfo(d)).Select(ai => ai.Clone()));

            return result;
        }

        /// <summary>
        /// Same query as GetEmployeeAttachments with the session table ID, behind the same
        /// staff-column read check.
        /// </summary>
        public IEnumerable<AttachmentInfoData> GetSessionAttachments(int sessionID) {
            List<AttachmentInfoData> result = new List<AttachmentInfoData>();
            Entities ctx = XTDatabase.XTDatabase.GetContext();

            if (!XTApp.Access.StaffColumns.HasReadAccess)
                return Enumerable.Empty<AttachmentInfo>();
            int tableID = InterfaceTools.DataTypeToTableID(DataType.Session);

            List<ATTACHMENT> atts = ctx.ATTACHMENT.Where(att => att.TABLEID == tableID && att.DATAID == sessionID && att.ISNEWEST == "Y").ToList();

            result.AddRange(atts.Select(d => new AttachmentInfo(d)).Select(ai => ai.Clone()));

            return result;
        }

        /// <summary>
        /// Returns null when no file row has this ID. If decompression throws ZStreamException, the
        /// stored bytes are returned unchanged.
        /// </summary>
        public byte[] GetFile(int fileID) {
            FILES file = AttachmentsDatabase.GetContext().FILES.Where(f => f.AUTOID == fileID).SingleOrDefault();
            if (file == null)
                return null;
            byte[] retVal;
            try {
                DecompressData(file.FILEDATA, out retVal);
            } catch (zlib.ZStreamException) {
                retVal = file.FILEDATA;
            }
            return retVal;

        }

        /// <summary>
        /// Returns every row sharing this AUTOID, one per version, newest or not.
        /// </summary>
        public IEnumerable<AttachmentInfo> GetAttachmentVersions(int attachmentID)
        {
            List<AttachmentInfo> versions = new List<AttachmentInfo>();

            var attVersions = XTDatabase.XTDatabase.GetContext().ATTACHMENT.Where(att => att.AUTOID == attachmentID).ToList();
            versions.AddRange(attVersions.Select(d => new AttachmentInfo(d)));

            return versions;
        }

        /// <summary>
        /// Null when no row for this ID is flagged newest; SingleOrDefault throws if more than one
        /// is.
        /// </summary>
        public AttachmentInfo GetActualAttachment(int attachmentID, Entities context)
        {

            ATTACHMENT att =
                context.ATTACHMENT.Where(att2 => att2.AUTOID == attachmentID && att2.ISNEWEST == "Y").SingleOrDefault();
            if (att == null)
                return null;
            return new AttachmentInfo(att);

        }

        /// <summary>
        /// A package needs edit access on that package. A session needs add-session access on the
        /// package its ARBSIT row refers to. An employee record needs staff edit access or must
        /// belong to the login user. Any other data type passes.
        /// </summary>
        public bool CanEdit(AttachmentInfoData attachment, Entities context)
        {
            if (attachment.DataType == DataType.Package)
            {
                if (!XTApp.GetUserPackage(attachment.DataID).AccDescriptor.HasEditAccess())
                    return false;
            }
            if (attachment.DataType == DataType.Session)
            {
                ARBSIT session = context.ARBSIT.Find(attachment.DataID);
                if (!XTApp.GetUserPackage(session.ARBEITSPAKETID).AccDescriptor.HasAddSessionAccess())
                    return false;
            }
            if (attachment.DataType == DataType.Employee)
            {
                if (!(XTApp.Access.StaffColumns.HasEditAccess || XTApp.LoginUser.AutoID == attachment.DataID))
                    return false;
            }
            return true;
        }

    }
}
