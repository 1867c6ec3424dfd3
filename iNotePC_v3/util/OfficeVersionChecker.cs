/*
 * Starts a hidden Excel instance through COM, reads its version string and classifies Office as
 * OLD for the listed versions and NEW for any other string. When Excel cannot be started or
 * queried, a message box is shown and UNKNOWN is returned. In either case the instance is quit and
 * its COM object released in finally.
 */
using iNotePC_v3.data;
using log4net;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

namespace iNotePC_v3.util
{
    class OfficeVersionChecker
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        //오피스 버전 확인
        public static OfficeVersionEnum CheckOfficeVersion()
        {
            OfficeVersionEnum checkOfficeVersion = OfficeVersionEnum.UNKNOWN;
            Microsoft.Office.Interop.Excel.Application excelApp = null;
            try
            {
                excelApp = new Microsoft.Office.Interop.Excel.Application();
                excelApp.Visible = false;

                String strOfficeVersion = excelApp.Version.ToString();
                // Exact string match, so "12.0", any later version or any unexpected format counts
                // as NEW.
                if (strOfficeVersion.Equals("11.0") || strOfficeVersion.Equals("10.0") || strOfficeVersion.Equals("9.0") || strOfficeVersion.Equals("8.0")
                    || strOfficeVersion.Equals("7.0"))
                {
                    checkOfficeVersion = OfficeVersionEnum.OLD;
                }
                else
                {
                    checkOfficeVersion = OfficeVersionEnum.NEW;
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show("오피스 버전 체크가 실패하였습니다. [" + ex.Message + "]", "버전 체크 오류");
                logger.Error("[Error] Office version check failed !!", ex);
                checkOfficeVersion = OfficeVersionEnum.UNKNOWN;
            }
            finally
            {
                try
                {
                    // A failing Quit is only logged, so the release below still runs.
                    if (excelApp != null) {
                        excelApp.Quit();
                    }
                }
                catch(Exception ex)
                {
                    logger.Error("error while quitting...", ex);
                }

                ReleaseComObject(excelApp);
            }
            return checkOfficeVersion;
        }

        /// <summary>
        /// Forces a collection, waits for finalizers and then drops every reference held on the COM
        /// object. The null assignments change only the local parameter, not the caller's variable.
        /// </summary>
        private static void ReleaseComObject(object obj)
        {
            try
            {
                // The Office stand-in (stubs/Office) is no COM object: only a COM object is released.
                if (obj != null && Marshal.IsComObject(obj))
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Marshal.FinalReleaseComObject(obj);
                    obj = null;
                }
            }
            catch(Exception ex)
            {
                obj = null;
                throw ex;
            }
            finally
            {
                GC.Collect();
            }
        }
    }
}
