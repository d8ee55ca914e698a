/*
 * Shows the update settings (update URL, on/off flag, hour of day) and drives the updater through
 * the check, download and install steps. Load fills the controls from MainForm. Save writes the
 * settings to the registry through MainForm, then to the database of each enabled service. Updater
 * events are attached while the control has a parent and detached when it loses one; their
 * handlers run off the UI thread and move UI work onto it. The check button's Tag holds the next
 * action, so one button serves for both checking and downloading.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;
using TeltaTia.BitsUpdate;
using Ionic.Zip;
using System.Diagnostics;


namespace TeltaTia
{
	public partial class AutomaticUpdatesUserControl : UserControlEx
	{
		/// <summary>
		/// Always the first entry of the URL combo; a different URL from MainForm is added after it
		/// as a second entry.
		/// </summary>
		private const string cDefaultUpdateUrl = "http://updates.example/downloads/CompanionForMSSQLServer";

		public AutomaticUpdatesUserControl(MainForm mainForm, ServiceItem serviceItem)
			: base(mainForm, serviceItem)
		{
			InitializeComponent();
			MainForm.PropertyChanged += MainForm_PropertyChanged;
		}

		private void AutomaticUpdatesUserControl_Load(object sender, EventArgs e)
		{
			// The combo ends up with one or two items: if the stored URL equals the default there
			// is one item, otherwise both, and the stored one is selected.
			cmbUpdateURL.Items.Add(cDefaultUpdateUrl);
			cmbUpdateURL.SelectedItem = cDefaultUpdateUrl;
			if (!string.Equals(MainForm.UpdateUrl, cDefaultUpdateUrl))
			{
				cmbUpdateURL.Items.Add(MainForm.UpdateUrl);
				cmbUpdateURL.SelectedItem = MainForm.UpdateUrl;
			}

			chkAutomaticUpdate.Checked = MainForm.AutomaticUpdateEnabled;
			// Set explicitly because assigning Checked raises CheckedChanged only when the value
			// changes, and the checkbox starts unchecked.
			pnlAutomaticUpdateTime.Enabled = chkAutomaticUpdate.Checked;

			{
				// 24 entries: Value is the hour 0 to 23 that is stored, Text is its 12-hour label,
				// e.g. Value 13 shows as "01 pm" and 12 as "12 pm".
				var dataSource =
					new[]
					{
						new {Value = 0, Text = "00 am"},
						new {Value = 1, Text = "01 am"},
						new {Value = 2, Text = "02 am"},
						new {Value = 3, Text = "03 am"},
						new {Value = 4, Text = "04 am"},
						new {Value = 5, Text = "05 am"},
						new {Value = 6, Text = "06 am"},
						new {Value = 7, Text = "07 am"},
						new {Value = 8, Text = "08 am"},
						new {Value = 9, Text = "09 am"},
						new {Value = 10, Text = "10 am"},
						new {Value = 11, Text = "11 am"},
						new {Value = 12, Text = "12 pm"},
						new {Value = 13, Text = "01 pm"},
						new {Value = 14, Text = "02 pm"},
						new {Value = 15, Text = "03 pm"},
						new {Value = 16, Text = "04 pm"},
						new {Value = 17, Text = "05 pm"},
						new {Value = 18, Text = "06 pm"},
						new {Value = 19, Text = "07 pm"},
						new {Value = 20, Text = "08 pm"},
						new {Value = 21, Text = "09 pm"},
						new {Value = 22, Text = "10 pm"},
						new {Value = 23, Text = "11 pm"}
					};
				cmbAutomaticUpdateTime.DataSource = dataSource;
				cmbAutomaticUpdateTime.ValueMember = "Value";
				cmbAutomaticUpdateTime.DisplayMember = "Text";
				// Set after DataSource and ValueMember so the stored hour is matched against the
				// Value members of the bound list.
				cmbAutomaticUpdateTime.SelectedValue = MainForm.AutomaticUpdateTime;
			}

			// Runs a check on load only when a manifest URL and an updater exist; the result comes
			// back through Updater_UpdateChecked.
			if (!string.IsNullOrEmpty(MainForm.UpdateManifestUrl) && MainForm.Updater != null)
				MainForm.Updater.CheckForUpdatesAsync();
		}

		/// <summary>
		/// Ties the updater subscriptions to the control being placed in a parent, so handlers are
		/// removed when the control is taken out.
		/// </summary>
		private void AutomaticUpdatesUserControl_ParentChanged(object sender, EventArgs e)
		{
			// Without an updater there are no events to attach or detach.
			if (MainForm.Updater == null)
				return;
			
			if (Parent != null)
			{
				MainForm.Updater.UpdateChecked += Updater_UpdateChecked;
				MainForm.Updater.UpdateDownloaded += Updater_UpdateDownloaded;
				MainForm.Updater.UpdateDownloadError += Updater_UpdateDownloadError;
				MainForm.Updater.UpdateDownloadProgressChanged += Updater_UpdateDownloadProgressChanged;
			}
			else
			{
				MainForm.Updater.UpdateChecked -= Updater_UpdateChecked;
				MainForm.Updater.UpdateDownloaded -= Updater_UpdateDownloaded;
				MainForm.Updater.UpdateDownloadError -= Updater_UpdateDownloadError;
				MainForm.Updater.UpdateDownloadProgressChanged -= Updater_UpdateDownloadProgressChanged;
			}
		}

		/// <summary>
		/// The sender is cast to BitsUpdater before the UI work is queued with BeginInvoke, because
		/// its manifest version is read inside the queued code.
		/// </summary>
		private void Updater_UpdateChecked(object sender, UpdateCheckedEventArgs e)
		{
			var updater = sender as BitsUpdater;
			BeginInvoke((MethodInvoker)(() =>
				{
					var message = string.Empty;
					if (e.UpdatesAvailable)
					{
						// The manifest version string is parsed and its Revision stored on
						// MainForm before licenses are reloaded; the loop below then reads each
						// item's LicenseStatus.
						var newVersion = new Version(updater._updateManifest.Version);
						MainForm.UpdateVersionRevision = newVersion.Revision;
						MainForm.LoadLicenses(MainForm.ServiceItems);
						foreach (var file in MainForm.ServiceItems)
						{
							// One item with both Complete and SupportRevisionExpired set is enough
							// to block: the update is reported, the button is disabled, and the
							// return skips the ready message below.
							if (Extensions.EnumExtensions.HasFlag(file.LicenseStatus, LicenseStatusEnum.Complete) &&
								Extensions.EnumExtensions.HasFlag(file.LicenseStatus, LicenseStatusEnum.SupportRevisionExpired))
							{
								message = string.Format("New update (version {0}) found however self updating is turned off due to at least one expired support license.", updater._updateManifest.Version);
								FileTraceListener.WriteLineInfo("CheckForUpdate: " + message);
								txtUpdateAvailability.Text = message;

								btnCheckForUpdate.Text = "Download and Install";
								btnCheckForUpdate.Tag = "DownloadAndInstall";

								btnCheckForUpdate.Enabled = false;
								return;
							}
						}

						// Reached only when no service item blocked the update; the Tag makes the
						// next click start the download.
						message = string.Format("New update (version {0}) is ready to download and install.", updater._updateManifest.Version);
						FileTraceListener.WriteLineInfo("CheckForUpdate: " + message);
						txtUpdateAvailability.Text = message;

						btnCheckForUpdate.Text = "Download and Install";
						btnCheckForUpdate.Tag = "DownloadAndInstall";
					}
					else
					{
						// The Tag is reset so the next click runs another check.
						message = "There are no new updates.";
						FileTraceListener.WriteLineInfo("CheckForUpdate: " + message);
						txtUpdateAvailability.Text = message;

						btnCheckForUpdate.Text = "Check For Update";
						btnCheckForUpdate.Tag = "CheckForUpdate";
					}

				}));
		}


		/// <summary>
		/// Yes deletes *.tmp files in the install folder, extracts the archive over it, starts the
		/// extracted exe and exits. No leaves the button on Download and Install.
		/// </summary>
		private void Updater_UpdateDownloaded(object sender, UpdateDownloadedEventArgs e)
		{
			var updater = sender as BitsUpdater;

			ControlHelper.SetProperty(pnlDownload, "Visible", false);

			var dialogResult = ControlHelper.InvokeMessageBox(MainForm, 
				string.Format("Update package is downloaded.{0}In order to install the update you have to close the application.{0}Do you want to proceed?", Environment.NewLine), "",
				MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			if (dialogResult == DialogResult.Yes)
			{
				FileTraceListener.WriteLineInfo("UpdateDownloaded: Deleting all *.tmp files.");
				var files = Directory.GetFiles(MainForm.InstallFolder, "*.tmp");
				foreach (var file in files)
					File.Delete(file);
				FileTraceListener.WriteLineInfo("UpdateDownloaded: All *.tmp files have been deleted.");

				FileTraceListener.WriteLineInfo("UpdateDownloaded: Extracting all files from the archive into InstallFolder.");
				var zipFile = updater.GetUpdateArchiveLocation();
				using (var stringWriter = new StringWriter())
				{
					// The StringWriter is passed to the ZipFile, and the finally block writes its
					// text to the log even when extraction throws.
					using (var zip = new ZipFile(zipFile, stringWriter))
					{
						if (!Directory.Exists(MainForm.InstallFolder))
							Directory.CreateDirectory(MainForm.InstallFolder);

						try
						{
							zip.ZipError += (s2, e2) => FileTraceListener.WriteLineError(e2.Exception != null ? e2.Exception.ToString() : string.Empty);
							zip.ExtractProgress += (s2, e2) =>
							{
								// Per-block byte events are skipped so the log gets one line for
								// each other extraction event.
								if (e2.EventType == ZipProgressEventType.Extracting_EntryBytesWritten)
									return;
								FileTraceListener.WriteLineInfo("zip.ExtractAll: EventType: {0}, FileName: {1}", e2.EventType, e2.CurrentEntry != null ? e2.CurrentEntry.FileName : string.Empty);
							};
							// Existing files in the install folder are replaced without prompting.
							zip.ExtractAll(MainForm.InstallFolder, ExtractExistingFileAction.OverwriteSilently);
						}
						finally
						{
							FileTraceListener.WriteLineInfo("zip.ExtractAll: Log messages:");
							FileTraceListener.WriteLineInfo(stringWriter.ToString());
						}
					}

					FileTraceListener.WriteLineInfo("UpdateDownloaded: All files from the archive have been extracted.");

					FileTraceListener.WriteLineInfo("UpdateDownloaded: Starting newly downloaded SQLDataCollectionAdmin.exe from InstallFolder as a background process.");
					var appExe = Path.Combine(MainForm.InstallFolder, "SQLDataCollectionServiceAdmin.exe");

					var processId = Process.GetCurrentProcess().Id;
					// Passes this process's id in /waitfor and the current log file name in
					// /logfile, e.g. id 4120 gives "/waitfor:4120".
					var commandLine = string.Format("/ui:no /action:selfupdate /waitfor:{0} /logfile:\"{1}\"", processId, MainForm.fileTraceListener.LogFileName);
					Process.Start(appExe, commandLine);

					FileTraceListener.WriteLineInfo("UpdateDownloaded: SQLDataCollectionAdmin.exe has been started with following command line parameters: " + commandLine);
				}

				FileTraceListener.WriteLineInfo("UpdateDownloaded: Application exited.");
				// Runs only after the new process has been started; the No branch never exits.
				Application.Exit();
			}
			else
			{
				// Passing false leaves the button in Download and Install mode, so the user can
				// start the download again.
				ShowCheckForUpdatePanel(false);
			}
		}

		/// <summary>
		/// Queued on the UI thread; shows the error text and returns the button to checking.
		/// </summary>
		private void Updater_UpdateDownloadError(object sender, UpdateErrorEventArgs e)
		{
			BeginInvoke((MethodInvoker)(() =>
				{
					var message = "UpdateDownloadError occured: " + e.Description;
					FileTraceListener.WriteLineInfo(message);
					txtUpdateAvailability.Text = message;

					ShowCheckForUpdatePanel();
				}));
		}

		/// <summary>
		/// Percent is transferred bytes over total bytes times 100, e.g. 512 of 2048 gives 25. Any
		/// exception thrown while queuing is swallowed, so it never reaches the updater.
		/// </summary>
		private void Updater_UpdateDownloadProgressChanged(object sender, UpdateProgressEventArgs e)
		{
			try
			{
				var handle = Handle;
				BeginInvoke((MethodInvoker)(() => { prbDownloadStatus.Value = (int)(((double)e.BytesTransferred / (double)e.BytesTotal) * 100); }));
			}
			catch
			{
			}
		}


		private void MainForm_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// The button is disabled while saving and re-enabled after the catch, so it comes back on
		/// both success and failure.
		/// </summary>
		private void btnSaveUpdateSettings_Click(object sender, EventArgs e)
		{
			btnSaveUpdateSettings.Enabled = false;
			try
			{
				// SelectedValue holds the Value member of the hour list, an int from 0 to 23.
				MainForm.SaveUpdateSettingsToRegistry(cmbUpdateURL.Text, chkAutomaticUpdate.Checked, (int)cmbAutomaticUpdateTime.SelectedValue);

				// Only items whose LastEnabledRowIdx is past the Database row are written to. The
				// values sent are read from MainForm's properties, not from the controls.
				var enabledServiceItems = MainForm.ServiceItems.FindAll(x => x.LastEnabledRowIdx > DataGridMenuItemIndex.Database);
				foreach (var serviceItem in enabledServiceItems)
				{
					// Each item gets its own connection, and sp_SetConfigSetting is called three
					// times on it with ServerID 0.
					using (var cn = new SqlConnection(serviceItem.ConnectionString))
					{
						cn.Open();
						using (var cmd = new SqlCommand("sp_SetConfigSetting", cn))
						{
							cmd.CommandType = CommandType.StoredProcedure;

							cmd.Parameters.AddWithValue("@ConfigName", "Service Automatic Update URL");
							cmd.Parameters.AddWithValue("@ConfigValue2", MainForm.UpdateUrl);
							cmd.Parameters.AddWithValue("@ServerID", 0);
							cmd.ExecuteNonQuery();
						}
						using (var cmd = new SqlCommand("sp_SetConfigSetting", cn))
						{
							cmd.CommandType = CommandType.StoredProcedure;

							cmd.Parameters.AddWithValue("@ConfigName", "Service Automatic Update Enabled");
							// The enabled flag is stored as the string "1" or "0".
							cmd.Parameters.AddWithValue("@ConfigValue2", MainForm.AutomaticUpdateEnabled ? "1" : "0");
							cmd.Parameters.AddWithValue("@ServerID", 0);
							cmd.ExecuteNonQuery();
						}
						using (var cmd = new SqlCommand("sp_SetConfigSetting", cn))
						{
							cmd.CommandType = CommandType.StoredProcedure;

							cmd.Parameters.AddWithValue("@ConfigName", "Service Automatic Update Check Time [enum]");
							cmd.Parameters.AddWithValue("@ConfigValue2", MainForm.AutomaticUpdateTime);
							cmd.Parameters.AddWithValue("@ServerID", 0);
							cmd.ExecuteNonQuery();
						}
					}
				}


				// Rebuilt the same way as in Load, so a URL typed into the combo becomes one of
				// its items.
				cmbUpdateURL.Items.Clear();
				cmbUpdateURL.Items.Add(cDefaultUpdateUrl);
				cmbUpdateURL.SelectedItem = cDefaultUpdateUrl;

				if (!string.Equals(MainForm.UpdateUrl, cDefaultUpdateUrl))
				{
					cmbUpdateURL.Items.Add(MainForm.UpdateUrl);
					cmbUpdateURL.SelectedItem = MainForm.UpdateUrl;
				}

				// Starts a fresh check so the result reflects the newly saved URL.
				if (MainForm.Updater != null)
				{
					ShowCheckForUpdatePanel();
					MainForm.Updater.CheckForUpdatesAsync();
				}

				using (new CenterDialog(FindForm()))
				{
					MessageBox.Show(string.Format("New update settings have been saved for all installed services.{0}You need to restart all running services to apply new update settings.", Environment.NewLine), "Automatic Update", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			catch (Exception ex)
			{
				// The first failure in the registry or SQL steps stops the loop, so items after it
				// are not updated.
				MainForm.ExceptionHandler(null, ex);
			}
			btnSaveUpdateSettings.Enabled = true;
		}

		/// <summary>
		/// The Tag picks the action; the designer never sets it, so the first click treats the
		/// empty Tag as a check.
		/// </summary>
		private void btnCheckForUpdate_Click(object sender, EventArgs e)
		{
			if (MainForm.Updater == null)
				return;

			var action = btnCheckForUpdate.Tag as string;
			if (string.IsNullOrEmpty(action) || string.Equals(action, "CheckForUpdate", StringComparison.OrdinalIgnoreCase))
			{
				ShowCheckForUpdatePanel();
				MainForm.Updater.CheckForUpdatesAsync();
			}
			else
			{
				ShowDownloadPanel();
				MainForm.Updater.Download();
			}
		}

		private void btnOpenLogFile_Click(object sender, EventArgs e)
		{
			MainForm.OpenLogFile();
		}

		/// <summary>
		/// Called from updater threads too; when off the UI thread it re-posts itself with the same
		/// argument and returns.
		/// </summary>
		private void ShowCheckForUpdatePanel(bool bShowCheckForUpdateButton = true)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action<bool>(ShowCheckForUpdatePanel), bShowCheckForUpdateButton);
				return;
			}

			txtUpdateAvailability.Visible = true;
			pnlDownload.Visible = false;
			if (bShowCheckForUpdateButton)
			{
				btnCheckForUpdate.Text = "Check For Update";
				btnCheckForUpdate.Tag = "CheckForUpdate";
			}
			else
			{
				btnCheckForUpdate.Text = "Download and Install";
				btnCheckForUpdate.Tag = "DownloadAndInstall";
			}

		}

		/// <summary>
		/// Resets the progress bar to 0 before showing it; passing false leaves the button text and
		/// Tag unchanged.
		/// </summary>
		private void ShowDownloadPanel(bool bShowDownloadButton = true)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action<bool>(ShowDownloadPanel), bShowDownloadButton);
				return;
			}

			txtUpdateAvailability.Visible = false;
			pnlDownload.Visible = true;
			prbDownloadStatus.Value = 0;

			if (bShowDownloadButton)
			{
				btnCheckForUpdate.Text = "Download and Install";
				btnCheckForUpdate.Tag = "DownloadAndInstall";
			}
		}

		/// <summary>
		/// Keeps the hour picker usable only while automatic updating is checked.
		/// </summary>
		private void chkAutomaticUpdate_CheckedChanged(object sender, EventArgs e)
		{
			pnlAutomaticUpdateTime.Enabled = chkAutomaticUpdate.Checked;
		}
	}
}
