/*
 * Checks an XML update manifest fetched over HTTP against the entry assembly's version and
 * downloads the update archive into a local directory, reporting results through events.
 * CheckForUpdates fetches the manifest synchronously and CheckForUpdatesAsync fetches it through a
 * WebClient callback; both store it in _updateManifest and turn a relative Url into an absolute
 * one beside the manifest URL. Download reuses that manifest or fetches it, records NextVersion in
 * the persisted UpdateStatus, then starts an asynchronous WebClient download whose progress and
 * completion are raised as events. HandleBITS drives a BITS COM job instead, persisting its id in
 * UpdateStatus so a later call can poll, finish or replace it. The archive path in every case
 * comes from GetUpdateArchiveLocation, which yields a path only once a manifest is loaded.
 */
namespace TeltaTia.BitsUpdate
{
    using System;
    using System.Text;
    using System.ComponentModel;
    using System.Net;
    using System.Reflection;
    using System.Xml.Serialization;
    using System.Runtime.InteropServices;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Threading;
    

#region BitsUpdater

    /// <summary>
    /// Class that allows to self update an application using BITS
    /// </summary>
    public class BitsUpdater
    {
        #region Fields

        /// <summary>
        /// Static, so the serializer for the manifest type is built once per process rather than
        /// once per updater.
        /// </summary>
        private static readonly XmlSerializer _manifestSerializer = new XmlSerializer(typeof(XmlUpdateManifest));
        /// <summary>
        /// Information on what to update and where to download the update archive
        /// </summary>
        public XmlUpdateManifest _updateManifest;
        /// <summary>
        /// Application update status: BITS JobId, NextVerion, etc...
        /// </summary>
        public readonly UpdateStatus _updateStatus;
        /// <summary>
        /// Where to download update files
        /// </summary>
        private readonly string _updateDirectory = string.Empty;
        /// <summary>
        /// Url where to find update manifest
        /// </summary>
        private string _updateManifestUrl = string.Empty;
        /// <summary>
        /// Created in the constructor and stopped by HandleBITS once a BITS job reports its
        /// transfer as finished.
        /// </summary>
        private TimerThread _handleBITSWorkerTimerThread;
        #endregion

        #region Properties
        /// <summary>
        /// Url to XML update manifest
        /// </summary>
        public string UpdateManifestUrl
        {
            set { _updateManifestUrl = value; }
            get { return _updateManifestUrl; }
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when CheckForUpdatesAsync has finished.
        /// </summary>
        public event EventHandler<UpdateCheckedEventArgs> UpdateChecked;
        /// <summary>
        /// Occurs when the update has been downloaded.
        /// </summary>
        public event EventHandler<UpdateDownloadedEventArgs> UpdateDownloaded;
        /// <summary>
        /// Occurs when the update has not been downloaded.
        /// </summary>
        public event EventHandler<UpdateErrorEventArgs> UpdateDownloadError;
        /// <summary>
        /// Occurs when the update download progress changes.
        /// </summary>
        public event EventHandler<UpdateProgressEventArgs> UpdateDownloadProgressChanged;

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the BitsUpdater class.
        /// </summary>
        /// <param name="updateManifestUrl">Update manifest URL.</param>
        /// <param name="updateDirectory">Destination directory.</param>
        public BitsUpdater(string updateManifestUrl, string updateDirectory)
        {
            _updateManifestUrl = updateManifestUrl;
            _updateDirectory = updateDirectory;
            // Status is loaded at construction from the update directory, so a BITS job id saved
            // by an earlier run is already known to HandleBITS.
            _updateStatus = UpdateStatus.Load(updateDirectory);
            _handleBITSWorkerTimerThread = new TimerThread("Handle BITS Update Thread");
        }

        #endregion
                
        #region Public methods

        /// <summary>
        /// Check if a new update is available.
        /// </summary>
        /// <returns>true if a new update is available</returns>
        public Boolean CheckForUpdates()
        {
            // Any failure while fetching or parsing is reported through UpdateDownloadError rather
            // than thrown; the manifest is reset to null so the final version check returns false.
            try
            {
                // With no URL the method raises the error event and returns false without touching
                // the network.
                if (string.IsNullOrEmpty(_updateManifestUrl))
                {
                    OnUpdateDownloadError(new UpdateErrorEventArgs() { Description = "Update URL is empty." });
                    return false;
                }

                // Blocking: the caller waits until the manifest is downloaded and deserialized.
                using (WebClient webClient = new WebClient())
                using (Stream stream = webClient.OpenRead(_updateManifestUrl))
                    _updateManifest = (XmlUpdateManifest)_manifestSerializer.Deserialize(stream);

                if (!_updateManifest.Url.StartsWith("http"))
                {
                    // If the manifest URL contains no "/", LastIndexOf returns -1, Substring
                    // throws, and the catch below reports it.
                    string baseUrl = _updateManifestUrl.Substring(0, _updateManifestUrl.LastIndexOf("/"));
                    _updateManifest.Url = string.Concat(baseUrl, "/", _updateManifest.Url);
                }
            }
            catch (Exception ex)
            {
                _updateManifest = null;
                OnUpdateDownloadError(new UpdateErrorEventArgs() { Description = GetFullExceptionMessage(ex) });
            }

            // Reached on both success and failure; after a failure the manifest is null, so this
            // returns false.
            return IsUpdateAvailableOnTheServer();
        }

        /// <summary>
        /// Check asynchronously if new update is available.
        /// </summary>
        /// <remarks>If check succesfully completes an event is raised.</remarks>
        public void CheckForUpdatesAsync()
        {
            UpdateErrorEventArgs args;
            // The URL is validated on the calling thread, so these errors are raised synchronously
            // before any request is made.
            if (string.IsNullOrEmpty(_updateManifestUrl))
            {
                args = new UpdateErrorEventArgs()
                {
                    Description = "Update URL is empty."
                };
                OnUpdateDownloadError(args);
                return;
            }

            Uri uri = null;

            try
            {
                // A malformed URL makes the Uri constructor throw UriFormatException, which is
                // reported as an error event instead of propagating.
                uri = new Uri(_updateManifestUrl);
            }
            catch (Exception ex)
            {
                args = new UpdateErrorEventArgs()
                {
                    Description = GetFullExceptionMessage(ex)
                };
                OnUpdateDownloadError(args);
                return;
            }

            // Not disposed here; WebClientOpenReadCompleted disposes it through its sender
            // argument once the read finishes.
            var webClient = new WebClient();
            webClient.OpenReadCompleted += WebClientOpenReadCompleted;
            // Returns at once; the outcome arrives later through UpdateChecked or
            // UpdateDownloadError.
            webClient.OpenReadAsync(uri);
        }
        
        /// <summary>
        /// Download the latest version of the application.
        /// Start downloading update if not already being downloaded.
        /// </summary>
        public void Download()
        {
            //Check for update if _updateManifest is empty
            var updateAvailable = (_updateManifest != null) ? IsUpdateAvailableOnTheServer() : CheckForUpdates();
            
            // False both when the server version is not newer and when fetching the manifest
            // failed, in which case CheckForUpdates has already raised the error event.
            if (updateAvailable)
            {
                //Update local update status
                _updateStatus.NextVersion = new Version(_updateManifest.Version);
                // NextVersion is persisted before the download starts, so the saved status names
                // the target version even if the download later fails.
                _updateStatus.Save();
                try
                {
                    WebClient webClient = new WebClient();
                    webClient.DownloadFileCompleted += webClient_DownloadFileCompleted;
                    webClient.DownloadProgressChanged += webClient_DownloadProgressChanged;
                    // The file is saved in the update directory under the last path segment of the
                    // manifest Url; completion and progress come back through the two handlers
                    // attached above.
                    webClient.DownloadFileAsync(new Uri(_updateManifest.Url), GetUpdateArchiveLocation());
                }
                catch
                {
                    throw;
                }
            }
        }

        
        private void webClient_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Byte counts are converted to the unsigned types UpdateProgressEventArgs takes, the
            // same types the BITS path passes from its progress structure.
            OnUpdateDownloadProgressChanged(new UpdateProgressEventArgs((ulong)e.BytesReceived, (ulong)e.TotalBytesToReceive));
        }

        private void webClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // A null Error means the file was written; WebClient supplies no numeric code on
            // failure, so Code is set to 0 and only the message is passed on.
            if (e.Error == null)
            {
                OnUpdateDownloaded(new UpdateDownloadedEventArgs());
            }
            else
            {
                OnUpdateDownloadError(new UpdateErrorEventArgs() { Code = 0, Description = e.Error.Message });
            }
        }

        /// <summary>
        /// Handle Background Intelligent Transfer Service update.
        /// </summary>
        /// <param name="o">parameter on what to update</param>
        private void HandleBITS(object o)
        {
            // Both COM references are released in the finally block on every path, including the
            // early returns inside the switch.
            IBackgroundCopyManager manager = null;
            IBackgroundCopyJob job = null;
            // Creating a new job reads _updateManifest.Url, so a manifest must already be loaded
            // before this path runs.
            try
            {
                // BackgroundCopyManager is the BITS COM class; casting it to the interface
                // performs the COM interface query.
                manager = (IBackgroundCopyManager)new BackgroundCopyManager();
                
                // Create job or regain previously created job, and return it.  This is
                // how we resume incomplete jobs:  if the service is shutdown and then brought back up.
                // should re-establish connection with incomplete jobs.
                Guid jobId = Guid.Empty;
                // A saved id means a job from an earlier call or run; its state decides whether to
                // report progress, clean up and recreate, finish, or leave it alone.
                if (_updateStatus.BitsJobId != Guid.Empty)
                {
                    jobId = _updateStatus.BitsJobId;
                    try
                    {
                        manager.GetJob(ref jobId, out job);
                        BG_JOB_STATE state;
                        job.GetState(out state);

                        switch (state)
                        {
                            // While still transferring, progress is reported and the method
                            // returns without creating another job.
                            case BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING:
                                _BG_JOB_PROGRESS progress;
                                job.GetProgress(out progress);
                                OnUpdateDownloadProgressChanged(new UpdateProgressEventArgs(progress.BytesTransferred, progress.BytesTotal));
                                return;

                            case BG_JOB_STATE.BG_JOB_STATE_ERROR:
                                // The error is read while the job still exists; Complete ends it.
                                IBackgroundCopyError error;
                                job.GetError(out error);
                                if (error != null)
                                {
                                    BG_ERROR_CONTEXT context;
                                    int code;
                                    error.GetError(out context, out code);
                                    string description;
                                    // The description is requested in the language of the current
                                    // UI culture, e.g. LCID 1033 for en-US.
                                    error.GetErrorDescription(Convert.ToUInt32(Thread.CurrentThread.CurrentUICulture.LCID), out description);
                                    OnUpdateDownloadError(new UpdateErrorEventArgs() { Code = code, Description = description });
                                }
                                job.Complete();
                                // The cleared id is not saved here; break falls through to create
                                // a fresh job, and the new id is saved at the end of the try
                                // block.
                                _updateStatus.BitsJobId = Guid.Empty;
                                break;

                            case BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED:
                                // Stopped before completing the job so the timer thread does no
                                // further polling once the download is finished.
                                _handleBITSWorkerTimerThread.StopThread();
                                // Complete tells BITS to hand over the downloaded file under its
                                // final local name and ends the job.
                                job.Complete();
                                _updateStatus.BitsJobId = Guid.Empty;
                                _updateStatus.Save();
                                OnUpdateDownloaded(new UpdateDownloadedEventArgs());
                                return;

                            // Any other state leaves the job untouched and returns, so no second
                            // job is created alongside it.
                            default:
                                return;
                        }
                    }
                    catch (COMException ex)
                    {
                        // For this one error code the stale id is cleared and control falls
                        // through to create a new job; any other COM error propagates to the
                        // caller.
                        if (ex.ErrorCode == unchecked((int)0x80200001)) //BG_E_NOT_FOUND
                        {
                            _updateStatus.BitsJobId = Guid.Empty;
                        }
                        else
                            throw;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        //Job is not our own
                        return;
                    }
                }

                // No BITS Job, create one
                manager.CreateJob("Application Update", BG_JOB_TYPE.BG_JOB_TYPE_DOWNLOAD, out jobId, out job);

                // Set the description (useful if an admin is looking at the queue)
                job.SetDescription("Updating application at " + _updateDirectory);

                // Add the url.
                job.AddFile(_updateManifest.Url, GetUpdateArchiveLocation());

                // Enable the job.
                job.Resume();

                //Update local update status
                _updateStatus.BitsJobId = jobId;
                // Saving the new id is what lets the next call find the job with GetJob instead of
                // creating a duplicate.
                _updateStatus.Save();
            }
            finally
            {
                // ReleaseComObject drops the runtime callable wrapper's reference now rather than
                // waiting for finalization.
                if (job != null)
                    Marshal.ReleaseComObject(job);
                job = null;
                
                if (manager != null)
                    Marshal.ReleaseComObject(manager);
                manager = null;
            }
        }


        #endregion

        #region Private Methods

        private bool IsUpdateAvailableOnTheServer()
        {
            if (_updateManifest != null)
            {
                var currentVersion = Assembly.GetEntryAssembly().GetName().Version;
                var serverVersion = new Version(_updateManifest.Version);

                return (serverVersion > currentVersion);
            }
            return false;
        }

        /// <summary>
        /// Raises UpdateDownloaded when the archive already exists on disk; with no manifest the
        /// path is empty and File.Exists returns false.
        /// </summary>
        private bool IsUpdateDownloadedOnLocalMachine()
        {
            if (File.Exists(GetUpdateArchiveLocation()))
            {
                OnUpdateDownloaded(new UpdateDownloadedEventArgs());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get Update archive location on the client.
        /// </summary>
        /// <returns>Update archive location</returns>
        public string GetUpdateArchiveLocation()
        {
            if (_updateManifest != null)
            {
                var updateFileName = _updateManifest.Url.Substring(_updateManifest.Url.LastIndexOf("/") + 1);
                
                return Path.Combine(_updateDirectory, updateFileName);
            }
            return string.Empty;
        }
        
        private void OnUpdateChecked(UpdateCheckedEventArgs e)
        {
            if (UpdateChecked != null)
                UpdateChecked(this, e);
        }

        private void OnUpdateDownloaded(UpdateDownloadedEventArgs e)
        {
            if (UpdateDownloaded != null)
                UpdateDownloaded(this, e);
        }

        private void OnUpdateDownloadError(UpdateErrorEventArgs e)
        {
            if (UpdateDownloadError != null)
                UpdateDownloadError(this, e);
        }

        private void OnUpdateDownloadProgressChanged(UpdateProgressEventArgs e)
        {
            if (UpdateDownloadProgressChanged != null)
                UpdateDownloadProgressChanged(this, e);
        }

        /// <summary>
        /// Joins the message chain one line per level: an exception with one inner exception gives
        /// "Exception: outer" then "Inner Exception: inner".
        /// </summary>
        private string GetFullExceptionMessage(Exception ex)
        {
            if (ex == null)
                return string.Empty;
            
            var theException = new StringBuilder();
            theException.Append("Exception: " + ex.Message);
            var innerException = ex.InnerException;
            while (innerException != null)
            {
                // The builder already holds the outer message here, so every inner message starts
                // on a new line.
                if (theException.Length > 0)
                {
                    theException.Append(Environment.NewLine);
                }
                theException.Append("Inner Exception: " + innerException.Message);
                innerException = innerException.InnerException;
            }
            return theException.ToString();
        }

        /// <summary>
        /// Runs when the asynchronous read finishes; reading args.Result rethrows any request
        /// failure wrapped in TargetInvocationException, so the catch below reports it and
        /// GetFullExceptionMessage includes the inner cause.
        /// </summary>
        private void WebClientOpenReadCompleted(object sender, OpenReadCompletedEventArgs args)
        {
            try
            {
                using (Stream stream = args.Result)
                    _updateManifest = (XmlUpdateManifest)_manifestSerializer.Deserialize(stream);

                // Same relative-Url resolution as in CheckForUpdates.
                if (!_updateManifest.Url.StartsWith("http"))
                {
                    string baseUrl = _updateManifestUrl.Substring(0, _updateManifestUrl.LastIndexOf("/"));
                    _updateManifest.Url = string.Concat(baseUrl, "/", _updateManifest.Url);
                }

                // UpdateChecked is raised only when the manifest was read and parsed; a failure
                // raises only UpdateDownloadError.
                OnUpdateChecked(new UpdateCheckedEventArgs(IsUpdateAvailableOnTheServer()));
            }
            catch (Exception ex)
            {
                _updateManifest = null;
                OnUpdateDownloadError(new UpdateErrorEventArgs() { Description = GetFullExceptionMessage(ex) });
            }
            finally
            {
                ((WebClient)sender).Dispose();
            }
        }

        #endregion
    }

    #endregion
}
