using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO.Compression;

namespace iNotePC_v3
{
    /// <summary>
    /// 인스톨러를 담당하는 클래스
    /// 사용자의 이름, 회사, 저장경로를 가져오는 역할을 수행함
    /// </summary>
    [RunInstaller(true)]
    public partial class SetupInstaller : Installer
    {
        public SetupInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 인스톨 과정 중 파라미터로 보낸 값들을 가져오는 역할을 수행함
        /// </summary>
        /// <param name="stateSaver"></param>
        public override void Install(IDictionary stateSaver)
        {
            // These parameters are read but not used further here.
            string username = Context.Parameters["username"];//이름
            string companyname = Context.Parameters["companyname"];//회사명
      
            string button = Context.Parameters["selectBtn"];    //선택한 버튼 번호
           
            base.Install(stateSaver);
        }

        /// <summary>
        /// 프로그램 제거시 실행되는 메소드
        /// </summary>
        /// <param name="savedState"></param>
        public override void Uninstall(IDictionary savedState)
        {
            // Local data is removed before the base uninstall runs.
            DeleteDirectory();

            base.Uninstall(savedState);
            
        }

        /// <summary>
        /// 프로그램이 설치되고 후반부
        /// OCX등록을 수행한다.
        /// </summary>
        /// <param name="savedState"></param>
        public override void Commit(IDictionary savedState)
        {
            //저장된 경로
            string path = Context.Parameters["destdir"];
            // Registration runs at commit, after files are in place, using the install folder
            // passed as destdir.
            RegisterOCX(path);

            base.Commit(savedState);
            
        }
        /// <summary>
        /// 프로그램이 설치되었다가 되돌릴경우
        /// 폴더 지우기
        /// </summary>
        /// <param name="savedState"></param>
        public override void Rollback(IDictionary savedState)
        {
            // A rolled-back install clears the same local data folder as an uninstall.
            DeleteDirectory();

            base.Rollback(savedState);
        }
        /// <summary>
        /// OCX 등록
        /// </summary>
        /// <param name="path"></param>
        public void RegisterOCX(string path)
        {
            string fileName = Path.Combine(path, "officeviewer.ocx");

            FileInfo fi = new FileInfo(fileName);

            // OCX 등록하기
            Process.Start("regsvr32.exe", string.Format("-s \"{0}\"", fileName));
        }

        /// <summary>
        /// 레지스트리에 값 저장
        /// </summary>
        /// <param name="key">키</param>
        /// <param name="value">값</param>
        public static void WriteRegistry(string key, string value)
        {
            RegistryKey regkey = Registry.CurrentUser.CreateSubKey("Software\\\\JALDEVIA-i\\\\i-Note PC v3.0", RegistryKeyPermissionCheck.ReadWriteSubTree);

            regkey.SetValue(key, value, RegistryValueKind.String);

            regkey.Close();
        }

        /// <summary>
        /// 레지스트리 삭제
        /// </summary>
        public static void DeleteRegistry()
        {
            RegistryKey regkey = Registry.CurrentUser.OpenSubKey("Software\\\\JALDEVIA-i\\\\i-Note PC v3.0", true);

            if (regkey == null) return;

            regkey.DeleteValue("100", false);
            regkey.DeleteValue("101", false);
            regkey.DeleteValue("102", false);
            regkey.DeleteValue("200", false);
            regkey.DeleteValue("201", false);
            regkey.DeleteValue("202", false);
            regkey.DeleteValue("203", false);
            regkey.DeleteValue("204", false);
            regkey.DeleteValue("300", false);
            regkey.DeleteValue("301", false);


            regkey.DeleteValue("UserName", false);
            regkey.DeleteValue("Company", false);
            regkey.DeleteValue("Type", false);

            regkey.Close();
        }

        /// <summary>
        /// 해당 폴더를 모두 지우는 역할을 수행함
        /// </summary>
        public void DeleteDirectory()
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\JALDEVIA-i";
            DirectoryInfo df = new DirectoryInfo(path);
            if (df.Exists)
            {
                foreach (var file in df.GetFiles("*.*", SearchOption.AllDirectories)) // 폴더내의 파일 찾기
                {
                    // Read-only files would make the recursive delete fail, so every file is made
                    // normal first.
                    file.Attributes = System.IO.FileAttributes.Normal; // 파일속성을 읽기전용에서 일반으로 바꿈
                }

                // Any failure to delete is ignored so uninstall or rollback still completes.
                try
                {
                    Directory.Delete(path, true); // 폴더 삭제
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// zip 파일 압축 풀기
        /// </summary>
        /// <param name="zipFilePath"></param>
        /// <param name="targetPath"></param>
        public static void ExtractZIPFile(string zipFilePath, string targetPath)
        {
            // An empty target means the current directory; the full path is normalised so the
            // prefix check below compares like with like.
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(targetPath) ? "." : targetPath);
            // The trailing separator stops a sibling such as C:\data2 passing the prefix check for
            // C:\data.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }

            using (var archive = ZipFile.OpenRead(zipFilePath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    try
                    {
                        string destination = Path.GetFullPath(Path.Combine(baseDir, entry.FullName));
                        // Entries whose resolved path leaves the target folder, for example with
                        // "..", are skipped.
                        if (!destination.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        string path = Path.GetDirectoryName(destination);
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        // Folder entries only need their directory, which now exists.
                        if (string.IsNullOrEmpty(entry.Name))
                        {
                            continue;
                        }
                        // An existing file is overwritten, and only a path that is too long is
                        // caught.
                        entry.ExtractToFile(destination, true);
                    }
                    catch (PathTooLongException)
                    {
                        continue;
                    }

                }
            }
        }
    }
}
