/*
 * Writes a startup marker to the log4net log when the application starts, then lets the base
 * Application class carry on its normal startup.
 */
using log4net;
using System.Windows;

namespace iNotePC_v3
{
    /// <summary>
    /// App.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class App : Application
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(App));

        protected override void OnStartup(StartupEventArgs e)
        {
            logger.Info("============= Started application ============");

            base.OnStartup(e);
        }
    }
}
