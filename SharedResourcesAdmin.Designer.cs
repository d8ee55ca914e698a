namespace TeltaTia
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SharedResourcesAdmin
    {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SharedResourcesAdmin()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TeltaTia.SharedResourcesAdmin", typeof(SharedResourcesAdmin).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static global::System.Drawing.Bitmap Administrator16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("Administrator16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Administrator32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Administrator32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ArrowDownStateRed
        {
            get
            {
                object obj = ResourceManager.GetObject("ArrowDownStateRed", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ArrowLeftBlue32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("ArrowLeftBlue32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ArrowUpBlue32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("ArrowUpBlue32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ArrowUpStateGreen
        {
            get
            {
                object obj = ResourceManager.GetObject("ArrowUpStateGreen", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap AsClient16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("AsClient16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap AsClient32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("AsClient32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap AsService16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("AsService16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap AsService32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("AsService32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Cluster16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("Cluster16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap Cluster32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("Cluster32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap CollapseAction
        {
            get
            {
                object obj = ResourceManager.GetObject("CollapseAction", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DatabaseYellow16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("DatabaseYellow16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DatabaseYellow32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("DatabaseYellow32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DirectionSign16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("DirectionSign16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DirectionSign32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("DirectionSign32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DownloadArrow16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("DownloadArrow16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DownloadArrow32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("DownloadArrow32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ErrorRed
        {
            get
            {
                object obj = ResourceManager.GetObject("ErrorRed", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ErrorRed2
        {
            get
            {
                object obj = ResourceManager.GetObject("ErrorRed2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ExClient16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("ExClient16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ExClient32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("ExClient32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ExpandAction
        {
            get
            {
                object obj = ResourceManager.GetObject("ExpandAction", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Icon ExService
        {
            get
            {
                object obj = ResourceManager.GetObject("ExService", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ExService16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("ExService16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ExService32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("ExService32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap HourGlass32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("HourGlass32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap License16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("License16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap License32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("License32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap MailMonitor16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("MailMonitor16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap MailMonitor32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("MailMonitor32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap MsServices16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("MsServices16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap NotAllowedAction
        {
            get
            {
                object obj = ResourceManager.GetObject("NotAllowedAction", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap OpenFolderAction
        {
            get
            {
                object obj = ResourceManager.GetObject("OpenFolderAction", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap PauseActionGreen
        {
            get
            {
                object obj = ResourceManager.GetObject("PauseActionGreen", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap PauseActionGreen1
        {
            get
            {
                object obj = ResourceManager.GetObject("PauseActionGreen1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap PauseServiceAction
        {
            get
            {
                object obj = ResourceManager.GetObject("PauseServiceAction", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ProgressWait
        {
            get
            {
                object obj = ResourceManager.GetObject("ProgressWait", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap RefreshAdmin
        {
            get
            {
                object obj = ResourceManager.GetObject("RefreshAdmin", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ServerYellow16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("ServerYellow16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap ServerYellow32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("ServerYellow32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SettingsAdmin16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("SettingsAdmin16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SettingsAdmin32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("SettingsAdmin32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SqlClient16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("SqlClient16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SqlClient32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("SqlClient32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SqlService16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("SqlService16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SqlService32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("SqlService32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap StartServiceAction
        {
            get
            {
                object obj = ResourceManager.GetObject("StartServiceAction", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap StartServiceGreenAction
        {
            get
            {
                object obj = ResourceManager.GetObject("StartServiceGreenAction", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap StopServiceAction
        {
            get
            {
                object obj = ResourceManager.GetObject("StopServiceAction", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap StopServiceRedAction
        {
            get
            {
                object obj = ResourceManager.GetObject("StopServiceRedAction", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SuccessGreen16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("SuccessGreen16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SummaryAdmin16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("SummaryAdmin16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SummaryAdmin32x32
        {
            get
            {
                object obj = ResourceManager.GetObject("SummaryAdmin32x32", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap TextBlock
        {
            get
            {
                object obj = ResourceManager.GetObject("TextBlock", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap WarningYellow16x16
        {
            get
            {
                object obj = ResourceManager.GetObject("WarningYellow16x16", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
