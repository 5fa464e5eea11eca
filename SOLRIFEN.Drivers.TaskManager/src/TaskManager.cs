/*
 * Static helpers for the tray process. They build paths beside the per-version local application
 * data folder, copy a file only when its version or timestamp differs, start a UI process and hand
 * it a string over a named pipe, and check whether a newer remote version exists.
 * DumpDataToUIProcess starts the child, creates a pipe named after the child's process id and
 * waits up to five seconds. The connection is served asynchronously by
 * DumpDataToUIProcessCallBack, which gets the pipe and the data through a CallbackPipeData object.
 * The pipe's lifetime belongs to DumpDataToUIProcess, so the callback can find it disposed at any
 * point.
 */
using CymeDex;
using RecibosLink;
using RecibosLink.HelperClasses;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace SOLRIFEN.Drivers.TaskManager
{
    /// <summary>
    /// State handed to BeginWaitForConnection and read back in DumpDataToUIProcessCallBack from
    /// IAsyncResult.AsyncState; PipeServer is disposed by DumpDataToUIProcess, not by this object.
    /// </summary>
    internal class CallbackPipeData
    {
        public System.IO.Pipes.NamedPipeServerStream PipeServer { get; set; }

        public string Data { get; set; }

        public string PipeName { get; set; }
    }

    public static class Utils
    {
        /// <summary>
        /// Number of copy attempts in CopyFile; with the one-second pause after each retryable
        /// failure, a copy that keeps failing waits about nine seconds before giving up.
        /// </summary>
        private static int MaxTries = 10;

        /// <summary>
        /// Application.LocalUserAppDataPath ends in the product version folder, so going up one
        /// level puts destPath beside it, e.g. ...\Product\1.2.3 with destPath "x" gives
        /// ...\Product\x. CopyFile uses the same base when deleting an old version's folder.
        /// </summary>
        public static string GetTempPath(string destPath)
        {
            return Path.Combine(Path.GetFullPath(Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "..")),
                destPath);
        }

        /// <summary>
        ///     Copies the source path to destination path
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destPath"></param>
        /// <param name="removeOldVersion">Will try to remove the old version of the file [.x.y.z] on disk if it exists</param>
        /// <returns>The path passed as destination</returns>
        public static string CopyFile(string sourcePath, string destPath, bool removeOldVersion)
        {
            try
            {
                // A missing source means nothing is copied and nothing is deleted, yet destPath is
                // still returned.
                bool copy = File.Exists(sourcePath);

                string oldVersion = null;

                // compare file versions or date, 
                if (copy && File.Exists(destPath))
                {
                    // The copy is skipped when the product versions match as strings, e.g. "1.2.0"
                    // against "1.2.0"; any difference, older or newer, leads to a copy. UTC write
                    // times are compared instead only when the existing file carries no product
                    // version.
                    oldVersion = FileVersionInfo.GetVersionInfo(destPath).ProductVersion;

                    if (oldVersion == null)
                    {
                        // if no product version check date
                        if (File.GetLastWriteTimeUtc(destPath) == File.GetLastWriteTimeUtc(sourcePath))
                        {
                            copy = false;
                        }
                    }
                    else if (oldVersion == FileVersionInfo.GetVersionInfo(sourcePath).ProductVersion)
                    {
                        copy = false;
                    }
                }

                if (copy)
                {
                    Log.Instance.WriteWithMethodName($"Copying {sourcePath} to {destPath} version [{FileVersionInfo.GetVersionInfo(sourcePath).ProductVersion}]", nameof(CopyFile));

                    var destDir = Path.GetDirectoryName(destPath);

                    // A bare file name has no directory part, so nothing is created and the copy
                    // goes to the working directory.
                    if (!string.IsNullOrWhiteSpace(destDir))
                    {
                        if (!Directory.Exists(destDir))
                        {
                            Log.Instance.WriteWithMethodName($"Creating directory {destDir}", nameof(CopyFile));
                            Directory.CreateDirectory(destDir);
                        }
                    }

                    for (int i = 0; i < MaxTries; i++)
                    {
                        try
                        {
                            // The existing destination is overwritten.
                            File.Copy(sourcePath, destPath, true);
                            break;
                        }
                        catch (IOException ex)
                        {
                            // Any other IOException, or this one on the last try, escapes to the
                            // outer catch. Only this HResult leads to another try, one second later.
                            if (ex.HResult != -2147024864 || i == MaxTries - 1) throw;
                            System.Threading.Thread.Sleep(1000);
                        }
                    }

                    if (removeOldVersion)
                    {
                        if (!string.IsNullOrWhiteSpace(oldVersion))
                        {
                            // Same path as GetTempPath(oldVersion): the folder named after the
                            // replaced file's product version is deleted with all its contents.
                            // This runs only after a copy over an existing versioned file.
                            string tempPath = Path.Combine(Path.GetFullPath(Path.Combine(System.Windows.Forms.Application.LocalUserAppDataPath, "..")), oldVersion);
                            if (Directory.Exists(tempPath))
                            {
                                Log.Instance.WriteWithMethodName($"Deleting old version directory {tempPath}", nameof(CopyFile));
                                Directory.Delete(tempPath, true);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure ends here, including a copy that ran out of tries; the caller gets
                // destPath either way and cannot tell whether the copy happened.
                Log.Instance.WriteWithMethodName($"Failed to copy {sourcePath}, Exception occurred: {e.Message}", nameof(CopyFile));
            }
            return destPath;
        }
        /// <summary>
        ///     Starts a uiprcoess and dumps the data to it
        /// </summary>
        /// <param name="uiProcessToRun"></param>
        /// <param name="pipeName"></param>
        /// <param name="uiComponent"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool DumpDataToUIProcess(string uiProcessToRun, string pipeName, string uiComponent, string data)
        {
            // Stays false if the path is empty, and stays true once the process has started even
            // if the pipe exchange then fails.
            bool started = false;

            Log.Instance.WriteWithMethodName("Dumping data to uiprocess [" + uiProcessToRun + "]", nameof(DumpDataToUIProcess));

            if (!string.IsNullOrEmpty(uiProcessToRun))
            {
                Process process = new Process();
                try
                {
                    // Configure how to start the process
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.FileName = uiProcessToRun;
                    process.StartInfo.CreateNoWindow = true;

                    // Only the pipename part is quoted; e.g. pipeName "p" and uiComponent "v" give
                    // "pipename:p" uicomponent:v, followed by server: and language: parts when
                    // those app settings are set.
                    StringBuilder builder = new StringBuilder("\"pipename:" + pipeName + "\"");

                    if (!string.IsNullOrEmpty(uiComponent))
                        builder.Append(" uicomponent:" + uiComponent);

                    var sambaServer = System.Configuration.ConfigurationManager.AppSettings["SambaServer"];
                    if (!string.IsNullOrWhiteSpace(sambaServer))
                        builder.Append(" server:" + sambaServer);

                    var language = System.Configuration.ConfigurationManager.AppSettings["Language"];
                    if (!string.IsNullOrWhiteSpace(language))
                        builder.Append(" language:" + language);

                    process.StartInfo.Arguments = builder.ToString();

                    Log.Instance.WriteWithMethodName($"Starting process [{process.StartInfo.FileName} {process.StartInfo.Arguments}]", nameof(DumpDataToUIProcess));

                    // The pipe is created only after a successful start, so a child that connects
                    // before it exists finds no pipe.
                    started = process.Start();
                    if (started)
                    {
                        // The child's process id makes the name unique per launch, e.g. "p_4242",
                        // and the child has to build the same name from its own id.
                        string fullPipeName = pipeName + "_" + process.Id;

                        Log.Instance.WriteWithMethodName("Creating pipe [" + fullPipeName + "] to dump data to", nameof(DumpDataToUIProcess));

                        // A single instance, in asynchronous mode, so BeginWaitForConnection can
                        // run the exchange on a callback while this thread polls.
                        using (System.IO.Pipes.NamedPipeServerStream pipeServer =
                          new System.IO.Pipes.NamedPipeServerStream(fullPipeName,
                          System.IO.Pipes.PipeDirection.InOut, 1, System.IO.Pipes.PipeTransmissionMode.Byte,
                          System.IO.Pipes.PipeOptions.Asynchronous))
                        {
                            int wait = 0;

                            CallbackPipeData pipeConenctionData = new CallbackPipeData()
                            {
                                Data = data,
                                PipeName = fullPipeName,
                                PipeServer = pipeServer
                            };

                            var result = pipeServer.BeginWaitForConnection(DumpDataToUIProcessCallBack, pipeConenctionData);

                            // Polls every 500 ms for at most 5000 ms. It leaves early once a
                            // connection has completed and the pipe is no longer connected, which
                            // happens after the callback's reader closes it.
                            while (wait < 5000)
                            {
                                if (!pipeServer.IsConnected && result.IsCompleted)
                                    break;

                                System.Threading.Thread.Sleep(500);
                                wait += 500;
                            }

                            // Leaving the using block disposes the pipe even if the callback is
                            // still waiting or mid-exchange; the callback's
                            // ObjectDisposedException handlers cover that case.
                            if (!result.IsCompleted)
                                Log.Instance.WriteWithMethodName("ERROR - client process did not connect to pipe within 5 seconds", nameof(DumpDataToUIProcess));
                        }
                    }
                    else
                    {
                        Log.Instance.WriteWithMethodName("ERROR - Failed to start uiapplication [" + process.StartInfo.FileName + " " + process.StartInfo.Arguments + "]", nameof(DumpDataToUIProcess));
                    }
                }
                catch (Exception e)
                {
                    // Exceptions go to the console, not the log, and do not change started.
                    Console.WriteLine(e.Message);
                }
                finally
                {
                    // Disposing the Process object releases only its handle; the child keeps
                    // running.
                    process.Dispose();
                }
            }

            return started;
        }

        public static void DumpDataToUIProcessCallBack(IAsyncResult iar)
        {
            var connectionData = (CallbackPipeData)iar.AsyncState;

            try
            {
                // Completes the connection; a pipe already disposed by DumpDataToUIProcess ends
                // the callback here.
                connectionData.PipeServer.EndWaitForConnection(iar);
            }
            catch (ObjectDisposedException)
            {
                return;
            }

            try
            {
                // Disposing the reader also closes the pipe stream, which disconnects the client
                // and lets DumpDataToUIProcess stop polling.
                using (StreamReader reader = new StreamReader(connectionData.PipeServer))
                {
                    StreamWriter writer = new StreamWriter(connectionData.PipeServer);
                    // AutoFlush sends each reply at once, since the writer is never flushed or
                    // disposed otherwise.
                    writer.AutoFlush = true;

                    // Each request is a four-character word taken in a single Read; a shorter read
                    // counts as invalid.
                    char[] buffer = new char[4];

                    // Exactly two requests are read: first "SIZE", answered as "SIZE:" plus the
                    // length, then "DATA", answered with the whole string. For example, data "abc"
                    // gives "SIZE:3" then "abc". A wrong word is logged and left unanswered, and
                    // the second read still follows.
                    for (int x = 0; x < 2; x++)
                    {
                        Log.Instance.WriteWithMethodName("Reading request from pipe [" + connectionData.PipeName + "]", nameof(DumpDataToUIProcessCallBack));

                        int length = reader.Read(buffer, 0, buffer.Length);

                        if (x == 0 && length == 4 && new string(buffer, 0, length) == "SIZE")
                        {
                            Log.Instance.WriteWithMethodName("SIZE requested from pipe, returning SIZE:" + connectionData.Data.Length, nameof(DumpDataToUIProcessCallBack));

                            // The reported length counts the characters of Data.
                            writer.Write("SIZE:" + connectionData.Data.Length);
                        }
                        else if (x == 1 && length == 4 && new string(buffer, 0, length) == "DATA")
                        {
                            Log.Instance.WriteWithMethodName("DATA requested from pipe, returning: " + connectionData.Data, nameof(DumpDataToUIProcessCallBack));

                            writer.Write(connectionData.Data.ToString());
                        }
                        else
                        {
                            Log.Instance.WriteWithMethodName("ERROR - Invalid request [" + new string(buffer, 0, length) + "] from pipe", nameof(DumpDataToUIProcessCallBack));
                        }
                    }
                }
            }
            catch (IOException ioe)
            {
                Log.Instance.WriteWithMethodName("ERROR - IOException thrown: " + ioe.Message, nameof(DumpDataToUIProcessCallBack));
            }
            catch (ObjectDisposedException)
            {
                // DumpDataToUIProcess disposed the pipe when its 5 s wait ended during the
                // exchange, so the rest cannot be served.
            }
        }

        public static bool UpdateAvailable()
        {
            try
            {
                // The versions are compared with the <= operator, so an update is reported only
                // when the remote version is strictly newer.
                var fileVersion = TaskManager.Instance.Version;

                Log.Instance.WriteWithMethodName($"Checking for updates. Current installed version = {fileVersion}", nameof(UpdateAvailable));

                var remoteVersion = CymeDex.DMS.PrintEndpoints.GetVersion();

                // A null remote version, an equal or older one, or any exception gives false.
                if (null == remoteVersion)
                {
                    Log.Instance.WriteWithMethodName($"Checking for updates. Current installed version = {fileVersion}", nameof(UpdateAvailable));
                    return false;
                }
                else if (remoteVersion <= fileVersion)
                {
                    Log.Instance.WriteWithMethodName($"No newer version detected [{remoteVersion}], skipping update", nameof(UpdateAvailable));
                    return false;
                }
                else
                {
                    Log.Instance.WriteWithMethodName($"Newer version detected [{remoteVersion}]", nameof(UpdateAvailable));
                    return true;
                }

            }
            catch (Exception e)
            {
                Log.Instance.WriteWithMethodName($"Checking for updates failed with exception: {e.Message}", nameof(UpdateAvailable));
                return false;
            }
        }
    }
}
