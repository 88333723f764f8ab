/*
 * Runs a self-update: the main program hands an XTUpdateConfig to a separate setup executable over
 * a named pipe, and that executable replaces the program's files. StartUpdate fills Config and
 * calls StartAndSendDto, which starts XTSetupUI.exe and writes the config as XML to a pipe named
 * after that executable. The child reads it back through ReadConfigFromDto and ReadDto.
 * PerformClientUpdate extracts the zip into a work folder and copies it over the base path through
 * the recursive HandleFolder, keeping backups. It then either cleans up and runs a setup script,
 * or relaunches the setup in CleanUpAndRestartMain mode. The steps share state through the Config
 * property and report progress through XTUpdateLog and StatusChange.
 */
using System;
using System.IO.Pipes;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace XTUpdate
{
    /// <summary>
    /// Update status parsed from XML. When GetUpdateStateFromURI fails, connectionProblem is true
    /// and availableVersion holds the exception text instead of a version.
    /// </summary>
    public class XTUpdateState
    {
        public string availableVersion { get; set; }
        public bool connectionProblem { get; set; }
    }

    public class XTUpdateManager
    {
        /// <summary>
        /// Milliseconds that each pipe side waits: the client connecting in ReadDto, and the server
        /// waiting for that connection in StartAndSendDto.
        /// </summary>
        private const int PIPE_TIMEOUT = 15000;
        /// <summary>
        /// Names both the setup executable that StartUpdate starts and the pipe that carries the
        /// config. The two processes agree on the pipe name only through this constant.
        /// </summary>
        private const string XT_SETUP_EXE = "XTSetupUI.exe";
        public const string LOG_FILE_NAME = "SetupLog.log";
        /// <summary>
        /// Cache for ActPath. An empty value means it has not been computed yet.
        /// </summary>
        private static string _actPath = string.Empty;

        /// <summary>
        /// Raised with the localized step text from Strings before each long step, so a UI can show
        /// the current state.
        /// </summary>
        public event EventHandler<string> StatusChange;
        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChange;
        public event EventHandler<bool> DownloadCompleted;

        private void OnStatusChange(string text)
        {
            StatusChange?.Invoke(this, text);
        }

        private void OnDownloadComplete(bool success)
        {
            DownloadCompleted?.Invoke(this, success);
        }

        private void OnDownloadProgressChange(DownloadProgressChangedEventArgs args)
        {
            DownloadProgressChange?.Invoke(this, args);
        }

        public static string ActPath
        {
            get
            {
                // Computed once on first read, then cached. The setup executable, the log file,
                // the setup script, the version checks and BuildZipFile's source folder are all
                // resolved against this directory.
                if (string.IsNullOrEmpty(_actPath))
                {
                    _actPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                }

                return _actPath;
            }
        }

        /// <summary>
        /// The config set for the XTUPdate Process. Can be received from the main process via Dto.
        /// </summary>
        public XTUpdateConfig Config { get; set; }

        public string GetConfigAsXml()
        {
            // Serializes Config to XML in memory for the log entry written after the config
            // arrives. The string is taken from the StringWriter before the writers are disposed.
            using (StringWriter stringWriter = new StringWriter())
            {
                using (XmlTextWriter xmlTestWriter = new XmlTextWriter(stringWriter))
                {
                    XmlSerializer ser = new XmlSerializer(typeof(XTUpdateConfig));
                    ser.Serialize(xmlTestWriter, this.Config);
                    return stringWriter.ToString();
                }
            }
        }

        /// <summary>
        /// Saves the UpdateState to XML
        /// </summary>
        /// <param name="xmlFileName"></param>
        /// <param name="state"></param>
        public void SaveStateToXml(string xmlFileName, XTUpdateState state)
        {
            // Creates or overwrites the file. Indented output keeps it readable, and
            // LoadStateFromXml reads the same format back.
            using (StreamWriter streamWriter = new StreamWriter(xmlFileName))
            {
                using (XmlTextWriter xmlTestWriter = new XmlTextWriter(streamWriter))
                {
                    xmlTestWriter.Formatting = Formatting.Indented;
                    XmlSerializer ser = new XmlSerializer(typeof(XTUpdateState));
                    ser.Serialize(xmlTestWriter, state);
                }
            }
        }

        /// <summary>
        /// Loads the UpdateState from XML
        /// </summary>
        /// <param name="xmlFileName"></param>
        /// <returns></returns>
        public XTUpdateState LoadStateFromXml(string xmlFileName)
        {
            XTUpdateState result=null;

            using (StreamReader streamReader = new StreamReader(xmlFileName))
            {
                using (XmlTextReader xmlTestReader = new XmlTextReader(streamReader))
                {
                    // With DTD processing prohibited, a document that contains a DOCTYPE fails to
                    // parse instead of having its entities expanded.
                    xmlTestReader.DtdProcessing = DtdProcessing.Prohibit;
                    XmlSerializer ser = new XmlSerializer(typeof(XTUpdateState));
                    result = (XTUpdateState)ser.Deserialize(xmlTestReader);
                }
            }

            return result;
        }

        /// <summary>
        /// Loads the UpdateState from data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private XTUpdateState LoadStateFromData(byte[] data)
        {
            XTUpdateState result = null;
            // Same parsing as LoadStateFromXml, but over the raw downloaded bytes. The
            // StreamReader decodes them as UTF-8 unless a byte order mark says otherwise.
            using (StreamReader streamReader = new StreamReader(new MemoryStream(data)))
            {
                using (XmlTextReader xmlTestReader = new XmlTextReader(streamReader))
                {
                    xmlTestReader.DtdProcessing = DtdProcessing.Prohibit;
                    XmlSerializer ser = new XmlSerializer(typeof(XTUpdateState));
                    result = (XTUpdateState)ser.Deserialize(xmlTestReader);
                }
            }

            return result;
        }

        public XTUpdateState GetUpdateStateFromURI(string URI)
        {
            WebClient webClient = new WebClient();
            // Any failure, whether in the download or in the parsing, becomes a state with
            // connectionProblem set. Callers therefore get no exception from either step and must
            // check that flag before reading availableVersion.
            try
            {
                byte[] xtUpdateStateData = webClient.DownloadData(URI);
                return LoadStateFromData(xtUpdateStateData);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Could not download update state. Exception: " + ex.ToString());
                return new XTUpdateState() { connectionProblem = true, availableVersion = ex.ToString() };
            }
        }

        /// <summary>
        /// Pass data to the update process and start with specified update path
        /// </summary>
        public void StartUpdate(string zipFilePath)
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            string currentPath = ActPath;

            // Init must run before the LogEntry calls below, since logging writes to this path.
            XTUpdateLog.Init(Path.Combine(currentPath, LOG_FILE_NAME));

            // build process start info, depending on whether the current path is within the program files folder
            DirectoryInfo di = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
            DirectoryInfo di2 = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));
            DirectoryInfo di3 = new DirectoryInfo(currentPath);
            bool useImpersonation = false;
            // Walks from the current folder up through its ancestors. If any of them is the
            // Program Files or Program Files (x86) folder, the setup is started elevated. Example:
            // C:\Program Files\App\bin is checked, then C:\Program Files\App, then C:\Program
            // Files, which matches. A drive root is never compared, because the loop stops once
            // Parent is null.
            while (di3.Parent != null)
            {
                if (di3.FullName == di.FullName || di3.FullName == di2.FullName)
                {
                    useImpersonation = true;
                    XTUpdateLog.LogEntry("Executable is part of the programPath. Admin elevation is required.");
                    break;
                }
                di3 = di3.Parent;
            }
            // UseShellExecute must be true for the runas verb below to take effect.
            ProcessStartInfo updateStarter = new ProcessStartInfo()
            {
                UseShellExecute = true,
                WorkingDirectory = currentPath,
                FileName = Path.Combine(currentPath, XT_SETUP_EXE)
            };
            if (useImpersonation)
            {
                // runas asks Windows for administrator rights, so the user may see a consent
                // prompt.
                updateStarter.Verb = "runas";
            }

            // fill configuration
            Config.UpdateFile = zipFilePath;
            Config.BasePathClient = currentPath;
            // Both folders lie inside the program folder: _update receives the extracted zip and
            // _backup keeps the files being replaced.
            Config.BackupFolderClient = Path.Combine(currentPath, "_backup");
            Config.WorkFolderClient = Path.Combine(currentPath, "_update");
            // The running entry assembly is recorded, so RestartMainApplication later relaunches
            // this same program.
            Config.RestartExe = entryAssembly.Location;
            Config.RestartFolder = currentPath;
            // ClientUpdate makes PerformClientUpdate hand over to a fresh setup run through
            // RestartSetup instead of cleaning up itself.
            Config.Mode = UpdateMode.ClientUpdate;
            // A relative name. RunSetupScript resolves it against ActPath of the process that runs
            // the script.
            Config.SetupScript = "SetupScript.bat";

            // Blocks until the child connects and the config has been written, or throws on
            // timeout. The returned Process is not used here.
            StartAndSendDto(Config, updateStarter, XT_SETUP_EXE);
        }

        /// <summary>
        /// Read the incoming transfer data
        /// </summary>
        public void ReadConfigFromDto()
        {
            OnStatusChange(Strings.State_ReadingConfiguration);

            // ReadDto logs any failure and returns null, so Config may be null after this line.
            Config = ReadDto(XT_SETUP_EXE);

            XTUpdateLog.LogEntry("Config received. Config: " + GetConfigAsXml());
        }

        /// <summary>
        /// Opens a named pipe and reads a dto object for initial settings.
        /// </summary>
        /// <param name="syncProcessName">Name of the pipe</param>
        /// <returns>The incoming dto data</returns>
        public static XTUpdateConfig ReadDto(string syncProcessName)
        {
            try
            {
                XTUpdateLog.LogEntry("Reading config data from named pipe for " + syncProcessName);

                XTUpdateConfig dto;

                // The server name "." means the local machine. The client only reads, matching the
                // Out direction of the server pipe in StartAndSendDto.
                using (NamedPipeClientStream pipeClientStream =
                    new NamedPipeClientStream(".", syncProcessName, PipeDirection.In, PipeOptions.Asynchronous))
                {
                    // Waits up to PIPE_TIMEOUT for the server pipe created by StartAndSendDto. A
                    // timeout exception lands in the catch below.
                    pipeClientStream.Connect(PIPE_TIMEOUT);
                    // No DTDs and no resolver, so the reader loads no external resources while
                    // parsing.
                    XmlReaderSettings readerSettings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (XmlReader xmlReader = XmlReader.Create(pipeClientStream, readerSettings))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(XTUpdateConfig));
                        // as yields null on a type mismatch instead of throwing. The check below
                        // turns that into an exception, so both kinds of failure take the same
                        // logged path.
                        dto = serializer.Deserialize(xmlReader) as XTUpdateConfig;
                    }
                }

                if (dto == null)
                {
                    throw new Exception("Failed to read the dto from the pipe stream");
                }

                return dto;
            }
            catch (Exception exception)
            {
                XTUpdateLog.LogError("Error reading config from named pipe: " + exception.ToString());
            }

            // Reached only after a logged failure, so callers must handle null.
            return null;
        }

        /// <summary>
        /// Starts the child process with settings from config and sends the dto afterwards
        /// </summary>
        /// <param name="dto">config for update process</param>
        /// <param name="startInfo">information for starting</param>
        /// <param name="syncProcessName">name of named pipe to communicate with client</param>
        /// <returns></returns>
        public Process StartAndSendDto(XTUpdateConfig dto, ProcessStartInfo startInfo, string syncProcessName)
        {
            XTUpdateLog.LogEntry("Starting process " + startInfo.FileName + " in " + startInfo.WorkingDirectory);

            Process ret;

            // The server pipe exists before the child starts, so the child's Connect can find it.
            // It allows one instance, writes only and uses message mode. It is disposed on leaving
            // the block, after the config is written or a timeout is thrown.
            using (NamedPipeServerStream pipeServer =
                new NamedPipeServerStream(syncProcessName, PipeDirection.Out, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous))
            {
                ret = Process.Start(startInfo);

                // A null result becomes an exception, since the timeout handling below reads the
                // process state.
                if (ret == null)
                {
                    throw new ApplicationException("The process failed to start");
                }

                XTUpdateLog.LogEntry("Sending Data to named pipe. pipeName: " + syncProcessName);

                // The asynchronous wait is bounded by waiting on its handle for PIPE_TIMEOUT ms.
                // EndWaitForConnection completes it only after the handle has signalled.
                IAsyncResult pipeWaitAsync = pipeServer.BeginWaitForConnection(null, null);
                if (pipeWaitAsync.AsyncWaitHandle.WaitOne(PIPE_TIMEOUT))
                {
                    pipeServer.EndWaitForConnection(pipeWaitAsync);
                    var serializer = new XmlSerializer(typeof(XTUpdateConfig));
                    // The config goes straight into the pipe as XML, which ReadDto on the other
                    // side parses with an XmlReader.
                    serializer.Serialize(pipeServer, dto);
                }
                else if (ret.HasExited)
                {
                    // The child exited before connecting. Its exit code is read as an HRESULT so
                    // the message can name a matching exception type.
                    var exceptionType = System.Runtime.InteropServices.Marshal.GetExceptionForHR(ret.ExitCode).GetType();
                    throw new TimeoutException(
                        $"The NamedPipeServerStream timed out waiting for a named pipe connection, but the process has exited with exit code: {ret.ExitCode} ({exceptionType.FullName})");
                }
                else
                {
                    // The child is still running but did not connect within the timeout.
                    throw new TimeoutException("The NamedPipeServerStream timed out waiting for a named pipe connection.");
                }
            }

            return ret;
        }

        /// <summary>
        /// This might take long, since the process of updating files is also determined my filesizes.
        /// When remote files are copied, it will always copy and
        /// thereby replace the existing file in the update directory.
        /// This is neither a functional nor technical problem.
        /// </summary>
        /// <param name="targetBase"></param>
        /// <param name="workBase"></param>
        /// <param name="subFolder"></param>
        private void HandleFolder(string targetBase, string workBase, string subFolder)
        {
            // Recursively copies one folder of the extracted update over the installed program.
            // subFolder is relative and empty at the root call. Example: targetBase C:\App,
            // workBase C:\App\_update and subFolder plugins give source C:\App\_update\plugins and
            // target C:\App\plugins.
            DirectoryInfo sourceFolder = new DirectoryInfo(Path.Combine(workBase, subFolder));
            string targetFolder = Path.Combine(targetBase, subFolder);
            FileInfo[] files = sourceFolder.GetFiles();

            // build backup folder and create it
            string backupFolder = Path.Combine(targetBase, Config.BackupFolderClient, subFolder);
            // When BackupFolderClient is absolute, as StartUpdate sets it, Path.Combine drops
            // targetBase. C:\App\_backup with subFolder plugins yields C:\App\_backup\plugins.
            // CreateDirectory also creates missing parents and does nothing if the folder exists.
            Directory.CreateDirectory(backupFolder);

            XTUpdateLog.LogEntry("Handling files in Folder " + targetFolder);
            OnStatusChange(Strings.State_HandlingFolder + ": " + targetFolder);

            if (!Directory.Exists(targetFolder))
            {
                Directory.CreateDirectory(targetFolder);
            }

            foreach (FileInfo sourceFile in files)
            {
                // check for skip
                if (Config.DoSkipFile(sourceFile.Name))
                {
                    XTUpdateLog.LogEntry("Skipping file " + sourceFile.Name);
                    continue;
                }

                // build source and target paths for log information
                string targetFile = Path.Combine(targetFolder, sourceFile.Name);
                string targetFileLog = Path.Combine(sourceFolder.Name, sourceFile.Name);

                XTUpdateLog.LogEntry("Copy from " + targetFileLog + " to " + targetFile);

                if (File.Exists(targetFile))
                {
                    // The current file is backed up before it is replaced. File.Copy without
                    // overwrite throws if the backup already exists; PerformClientUpdate empties
                    // the backup folder first. An exception here is not caught in this method, so
                    // it ends the copy in PerformClientUpdate's catch.
                    File.Copy(targetFile, Path.Combine(backupFolder, sourceFile.Name));
                }

                // try overwrite file in target path
                try
                {
                    // Passing true overwrites an existing target. Only an IOException leads to the
                    // rename below; other exception types, such as UnauthorizedAccessException,
                    // propagate.
                    sourceFile.CopyTo(targetFile, true);
                }
                catch (IOException)
                {
                    // cannot overwrite since target path maybe is in use
                    // => rename existing file
                    try
                    {
                        // The existing file is renamed to _todelete_ plus its name in the same
                        // folder, which frees the name for a second copy. DeleteTempFiles later
                        // removes files with this prefix. A renamed file left from an earlier run
                        // is deleted first, because File.Move fails if the destination exists.
                        string renamedFileName = "_todelete_" + sourceFile.Name;
                        string renamedPath = Path.Combine(targetFolder, renamedFileName);

                        if (File.Exists(renamedPath))
                        {
                            File.Delete(renamedPath);
                        }

                        File.Move(targetFile, renamedPath);
                        
                        // retry overwrite 
                        sourceFile.CopyTo(targetFile, true);
                    }
                    catch (Exception ex)
                    {
                        // A failure in the rename or the retry skips only this file, and the
                        // remaining files are still processed.
                        XTUpdateLog.LogError("Error renaming before copy with " + sourceFile.Name + ". File skipped " + ex.ToString());
                    }
                }
            }

            // now handle subfolders, attention to not include the backup and the work folder
            DirectoryInfo[] directories = sourceFolder.GetDirectories();
            foreach (DirectoryInfo directory in directories)
            {
                // Subfolders whose full path equals workBase or the backup folder are passed over
                // and are not copied.
                if (directory.FullName == workBase || directory.FullName == backupFolder)
                {
                    continue;
                }

                // The relative path grows with each level, for example plugins, then plugins\de.
                string subfolderName = Path.Combine(subFolder, directory.Name);

                HandleFolder(targetBase, workBase, subfolderName);
            }
        }

        public void RestartSetup(string currentPath)
        {
            // create setup starter
            ProcessStartInfo setupStarter = new ProcessStartInfo()
            {
                UseShellExecute = true,
                WorkingDirectory = currentPath,
                FileName = Path.Combine(currentPath, "XTSetupUI.exe")
            };

            // Config is changed in place, so this instance's Config also carries the new mode
            // afterwards. The call blocks until the new setup instance has read the config, or
            // throws on timeout.
            Config.Mode = UpdateMode.CleanUpAndRestartMain;
            StartAndSendDto(Config, setupStarter, XT_SETUP_EXE);
        }

        public void DeleteTempFiles()
        {
            XTUpdateLog.LogEntry("Deleting temporary files");
            OnStatusChange(Strings.State_DeleteTempFiles);

            try
            {
                DirectoryInfo di = new DirectoryInfo(Config.BasePathClient);
                // Searches the whole program folder recursively and collects the matches with
                // ToArray before deleting anything. The _todelete prefix matches the names
                // HandleFolder gives to replaced files.
                FileInfo[] filesToDelete = di.EnumerateFiles("*", SearchOption.AllDirectories).Where(f => f.Name.StartsWith("_todelete")).ToArray();

                foreach (FileInfo fi in filesToDelete)
                {
                    // A file that cannot be deleted is logged and left in place, and the loop
                    // continues.
                    try { fi.Delete(); }
                    catch (Exception ex) { XTUpdateLog.LogError("Could not delete file. File Skipped. Filename:  " + fi.FullName + ", Exception: " + ex.ToString()); }
                }

                // at least delete the update archive file
                File.Delete(Config.UpdateFile);
            }
            catch (Exception ex)
            {
                // Errors from the search or from deleting the update zip end up here and are only
                // logged.
                XTUpdateLog.LogError("Error deleting temporary files: " + ex.ToString());
            }
        }

        public void RunSetupScript()
        {
            // A null, empty or whitespace SetupScript means there is no script, so nothing is run
            // or logged.
            if (!string.IsNullOrWhiteSpace(Config.SetupScript))
            {
                XTUpdateLog.LogEntry("Execute Setup Script: " + Config.SetupScript);
                OnStatusChange(Strings.State_ExecuteScript);

                // The script's existence is checked under ActPath, the folder of the running
                // executable.
                string scriptPath = Path.Combine(ActPath, Config.SetupScript);

                if (File.Exists(scriptPath))
                {
                    // call the setup script in target folder
                    ProcessStartInfo startInfo = new ProcessStartInfo()
                    {
                        UseShellExecute = false,
                        WorkingDirectory = ActPath,
                        FileName = Config.SetupScript
                    };

                    // Runs the script without the shell, with ActPath as the working directory,
                    // and waits up to 300000 ms (five minutes).
                    var process = Process.Start(startInfo);
                    if (process == null)
                    {
                        XTUpdateLog.LogError("The process failed to start. FileName: " + startInfo.FileName);
                    }

                    // wait for exit
                    if (!process.WaitForExit(300000))
                    {
                        XTUpdateLog.LogError("Timeout running setup script. FileName: " + startInfo.FileName);
                    }

                    // remove script afterwards
                    try
                    {
                        // The script is deleted whether it finished or timed out. A failed delete
                        // is ignored.
                        File.Delete(scriptPath);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    XTUpdateLog.LogError("Cannot execute setup script. File " + scriptPath + " not found.");
                }
            }
        }

        public void RestartMainApplication()
        {
            try
            {
                // An empty RestartExe means there is no restart. The new process is started
                // without waiting, and any failure is logged rather than thrown.
                if (!string.IsNullOrWhiteSpace(Config.RestartExe))
                {
                    XTUpdateLog.LogEntry("Now restarting application " + Config.RestartExe + " in folder " + Config.RestartFolder);

                    // create starter and set working folder
                    ProcessStartInfo startInfo = new ProcessStartInfo()
                    {
                        UseShellExecute = true,
                        WorkingDirectory = Config.RestartFolder,
                        FileName = Config.RestartExe
                    };

                    var process = Process.Start(startInfo);
                    if (process == null)
                    {
                        throw new ApplicationException("The process failed to start");
                    }
                }
            }
            catch (Exception ex)
            {
                XTUpdateLog.LogError("Error restarting main application: " + ex.ToString());
            }
        }

        public void PerformClientUpdate()
        {
            try
            {
                // reset
                if (Directory.Exists(Config.WorkFolderClient))
                {
                    // Leftovers from an earlier run are removed. This lets extraction start in an
                    // empty work folder, since ZipFile.ExtractToDirectory fails when a file it
                    // extracts already exists, and it lets backups start empty.
                    Directory.Delete(Config.WorkFolderClient, true);
                }
                if (Directory.Exists(Config.BackupFolderClient))
                {
                    Directory.Delete(Config.BackupFolderClient, true);
                }

                XTUpdateLog.LogEntry("Performing Update.");

                OnStatusChange(Strings.State_ExtractingCompressedFiles);
                ZipFile.ExtractToDirectory(Config.UpdateFile, Config.WorkFolderClient);
                XTUpdateLog.LogEntry("ZipFile " + Config.UpdateFile + " extracted to " + Config.WorkFolderClient);

                // The root call passes an empty subFolder, so the zip's top level maps onto
                // BasePathClient.
                HandleFolder(Config.BasePathClient, Config.WorkFolderClient, string.Empty);

                XTUpdateLog.LogEntry("Delete working folder " + Config.WorkFolderClient);
                // The work folder is removed only after a successful copy. On error it stays until
                // the next run's reset.
                Directory.Delete(Config.WorkFolderClient, true);
            }
            catch (Exception ex)
            {
                // An error stops the copy but not the method: the branch below still runs.
                XTUpdateLog.LogError("Error performing client update: " + ex.ToString());
            }

            XTUpdateLog.LogEntry("Client update finished.");

            // ServerUpdate cleans up and runs the script in this process. Any other mode,
            // including the ClientUpdate set by StartUpdate, hands over to a new setup instance in
            // CleanUpAndRestartMain mode.
            if (Config.Mode == UpdateMode.ServerUpdate)
            {
                DeleteTempFiles();
                RunSetupScript();
            }
            else
            {
                RestartSetup(Config.BasePathClient);
            }
        }

        public static string GetClientVersion(string exeName)
        {
            XTUpdateLog.LogEntry("Getting Client version from " + exeName);
            // Looks up exeName next to the entry assembly. It returns the file's version string,
            // or an empty string when the file is missing.
            string forceServerPath = Path.Combine(XTUpdateManager.ActPath, exeName);

            if (File.Exists(forceServerPath))
            {
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(forceServerPath);

                return fvi.FileVersion;
            }
            else
            {
                return string.Empty;
            }
        }

        public static bool CheckClientUpdateAvailable(string subFolder, string exeName, Version clientVersion)
        {
            string serverXtHostPath = Path.Combine(Path.Combine(XTUpdateManager.ActPath, subFolder), exeName);
            if (File.Exists(serverXtHostPath))
            {
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(serverXtHostPath);
                if (clientVersion.Revision < fvi.FilePrivatePart)
                {
                    return true;
                }
            }

            return false;
        }

        public static void BuildZipFile(string subFolder, string zipFileName)
        {
            // build full path
            string path = Path.Combine(XTUpdateManager.ActPath, subFolder);

            // Zips the folder ActPath\subFolder. A relative zipFileName is resolved against the
            // process's current directory, not ActPath. CreateFromDirectory throws if that zip
            // file already exists.
            ZipFile.CreateFromDirectory(path, zipFileName);
        }
    }
}
