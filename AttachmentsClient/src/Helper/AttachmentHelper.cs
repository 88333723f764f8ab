using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using AttachmentsViewModel;
using AttachmentsViewModel.ViewModel;
using Microsoft.Win32;
using XTClient.Common.Persistence;
using XTDesktop;
using XTViewModel;

namespace AttachmentsClient.Helper
{
    /// <summary>
    /// Moves attachment files between the server (IAttachments.GetFile) and local files. The copy that is opened or
    /// checked out lies in the temporary folder under the attachment's file name.
    /// </summary>
    public static class AttachmentHelper
    {
        public static string GetTempFilePath(UIAttachmentInfo info) => Path.Combine(Path.GetTempPath(), info.FileName);

        /// <summary>
        /// Reads the file to store into data. With finishEdit it is the checked-out copy in the temporary folder,
        /// otherwise a file the user picks. False when nothing was picked or the copy is missing.
        /// </summary>
        public static bool UploadAttachment(UIAttachmentInfo info, ref byte[] data, bool finishEdit)
        {
            string path = finishEdit ? GetTempFilePath(info) : null;
            if (!finishEdit)
            {
                var dlg = new OpenFileDialog();
                if (dlg.ShowDialog() != true) return false;
                path = dlg.FileName;
            }
            if (ReadFile(info, path, ref data)) return true;
            MessageBox.Show(string.Format(CommonStrings.Strings.Error_FileNotFound, path), CommonStrings.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }

        /// <summary>
        /// Takes the file's content, path, size (and its name if info has none) and the current user and time.
        /// </summary>
        public static bool ReadFile(UIAttachmentInfo info, string path, ref byte[] data)
        {
            if (!File.Exists(path)) return false;
            data = File.ReadAllBytes(path);
            info.LocalFilePath = path;
            if (string.IsNullOrEmpty(info.FileName)) info.FileName = Path.GetFileName(path);
            info.FileSize = data.Length;
            info.EmployeeID = VMTools.Default.UserID;
            info.StorageTime = DateTime.UtcNow;
            return true;
        }

        /// <summary>
        /// Fetches the file: with readOnly (before a checkout) only into the temporary folder, where opening and
        /// finishing the edit find it, otherwise to a file the user picks. False when cancelled or failed.
        /// </summary>
        public static async Task<bool> DownloadAttachment(UIAttachmentInfo info, bool readOnly = false)
        {
            string path = GetTempFilePath(info);
            if (!readOnly)
            {
                var dlg = new SaveFileDialog { FileName = info.FileName, InitialDirectory = AppSettings.Instance.ExportPath };
                if (dlg.ShowDialog() != true) return false;
                path = dlg.FileName;
            }
            try
            {
                await Task.Run(() => SaveFile(info, path));
                return true;
            }
            catch (Exception ex)
            {
                App.HandleException(ex);
                return false;
            }
        }

        public static void SaveFile(UIAttachmentInfo info, string path)
        {
            File.WriteAllBytes(path, AttachmentsCurrentServer.Instance().Server.GetFile(info.FileID));
        }

        /// <summary>
        /// Opens the temporary copy with the program the system assigns to its type. The copy of an attachment the
        /// user has checked out is kept (it holds the edits), any other is fetched afresh.
        /// </summary>
        public static async Task OpenAttachment(UIAttachmentInfo info)
        {
            string path = GetTempFilePath(info);
            try
            {
                if (info.CheckoutEmployeeID != VMTools.Default.UserID || !File.Exists(path))
                    await Task.Run(() => SaveFile(info, path));
                Process.Start(path);
            }
            catch (Exception ex)
            {
                App.HandleException(ex);
            }
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path)) File.Delete(path);
        }
    }
}
