using System;
using System.Windows.Media.Imaging;

namespace iNotePC_v3.data
{
    /// <summary>
    /// 툴바 버튼 이미지 (LoadImage 후에 쓴다)
    /// </summary>
    public class ImageHolder
    {
        /// <summary>
        /// Every field is null until LoadImage runs.
        /// </summary>
        public BitmapImage imgNewProjectEnable, imgNewProjectDisable;
        public BitmapImage imgNewNoteEnable, imgNewNoteDisable;
        public BitmapImage imgOpenEnable, imgOpenDisable;
        public BitmapImage imgSaveEnable, imgSaveDisable;
        public BitmapImage imgSaveAsEnable, imgSaveAsDisable;
        public BitmapImage imgPrintEnalbe, imgPrintDisable;
        public BitmapImage projectOpenEnable, projectOpenDisable;
        public BitmapImage imgExportEnable, imgExportDisable;
        public BitmapImage imgSignEnabled, imgSignDisabled;
        public BitmapImage imgInspectEnabled, imgInspectDisabled;
        public BitmapImage imgTimestampEnabled, imgTimestampDisabled;
        public BitmapImage imgProductInfoEnable, imgProductInfoDisable;
        public BitmapImage imgUpdateCheck;
        public BitmapImage imgBackupEnable, imgBackupDisable;

        /// <summary>
        /// These images are not frozen, so only the thread that called LoadImage can use them,
        /// unlike the frozen brushes in CommonBrush.
        /// </summary>
        public void LoadImage()
        {
            // Each pair follows the rule name_enable.png and name_disable.png. The file stems do
            // not always match the field names, for example note for NewNote and info for
            // ProductInfo.
            imgNewProjectEnable = new BitmapImage(new Uri("/image/newproject_enable.png", UriKind.Relative));
            imgNewProjectDisable = new BitmapImage(new Uri("/image/newproject_disable.png", UriKind.Relative));
            imgNewNoteEnable = new BitmapImage(new Uri("/image/note_enable.png", UriKind.Relative));
            imgNewNoteDisable = new BitmapImage(new Uri("/image/note_disable.png", UriKind.Relative));
            imgOpenEnable = new BitmapImage(new Uri("/image/open_enable.png", UriKind.Relative));
            imgOpenDisable = new BitmapImage(new Uri("/image/open_disable.png", UriKind.Relative));
            imgSaveEnable = new BitmapImage(new Uri("/image/save_enable.png", UriKind.Relative));
            imgSaveDisable = new BitmapImage(new Uri("/image/save_disable.png", UriKind.Relative));
            imgSaveAsEnable = new BitmapImage(new Uri("/image/saveas_enable.png", UriKind.Relative));
            imgSaveAsDisable = new BitmapImage(new Uri("/image/saveas_disable.png", UriKind.Relative));
            imgPrintEnalbe = new BitmapImage(new Uri("/image/print_enable.png", UriKind.Relative));
            imgPrintDisable = new BitmapImage(new Uri("/image/print_disable.png", UriKind.Relative));
            projectOpenEnable = new BitmapImage(new Uri("/image/projectopen_enable.png", UriKind.Relative));
            projectOpenDisable = new BitmapImage(new Uri("/image/projectopen_disable.png", UriKind.Relative));
            imgExportEnable = new BitmapImage(new Uri("/image/export_enable.png", UriKind.Relative));
            imgExportDisable = new BitmapImage(new Uri("/image/export_disable.png", UriKind.Relative));
            imgSignEnabled = new BitmapImage(new Uri("/image/sign_enable.png", UriKind.Relative));
            imgSignDisabled = new BitmapImage(new Uri("/image/sign_disable.png", UriKind.Relative));
            imgInspectEnabled = new BitmapImage(new Uri("/image/inspect_enable.png", UriKind.Relative));
            imgInspectDisabled = new BitmapImage(new Uri("/image/inspect_disable.png", UriKind.Relative));
            imgTimestampEnabled = new BitmapImage(new Uri("/image/timestamp_enable.png", UriKind.Relative));
            imgTimestampDisabled = new BitmapImage(new Uri("/image/timestamp_disable.png", UriKind.Relative));
            imgProductInfoEnable = new BitmapImage(new Uri("/image/info_enable.png", UriKind.Relative));
            imgProductInfoDisable = new BitmapImage(new Uri("/image/info_disable.png", UriKind.Relative));
            // Update check is the only button with an enable image and no disable image.
            imgUpdateCheck = new BitmapImage(new Uri("/image/update_enable.png", UriKind.Relative));
            imgBackupEnable = new BitmapImage(new Uri("/image/backup_enable.png", UriKind.Relative));
            imgBackupDisable = new BitmapImage(new Uri("/image/backup_disable.png", UriKind.Relative));
        }
    }
}
