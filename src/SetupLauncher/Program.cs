/*
 * Starts the Setup.msi installer that sits in the same folder as this executable. If a config.ini
 * exists under the user's roaming application-data folder, it asks whether to uninstall the
 * existing copy. On Yes it runs msiexec to remove the product, waits for that to finish, then
 * starts Setup.msi; on No it does nothing. Without the config file it starts Setup.msi directly.
 * Any exception is shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using System.Reflection;
using System.IO;
using System.Windows.Forms;

namespace Set
{
    class Program
    {
        static void Main(string[] args)
        {
            string rootPath;

            Assembly run = Assembly.GetExecutingAssembly();
            string launcherPath = run.Location;
            // Cuts the path at its last backslash, so "C:\App\Launcher.exe" gives "C:\App", the
            // folder searched for Setup.msi.
            rootPath = launcherPath.Remove(launcherPath.LastIndexOf("\\"));

            try
            {
                // The presence of this file is the only check for an existing installation.
                string path2Conf = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\NBimer族助手\\config.ini";
                if (File.Exists(path2Conf) == true)
                {
                    if (MessageBox.Show("您已安装本产品,是否需要卸载并继续安装？", "Nbimer族助手", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        Process uninstallProcess = new Process();
                        uninstallProcess.StartInfo.FileName = @"C:\Windows\System32\msiexec.exe";
                        // /x uninstalls the product with this product code, and /qr runs it with
                        // reduced UI.
                        uninstallProcess.StartInfo.Arguments = @"/x {AFA9A5D9-42CE-4C6E-9784-583FB5F0B10A} /qr";
                        uninstallProcess.Start();
                        // Kill throws on a process that has already exited, which would skip Setup.msi.
                        if (uninstallProcess.HasExited == true)
                            try { uninstallProcess.Kill(); } catch (InvalidOperationException) { }

                        if (uninstallProcess != null)
                        {
                            // Waiting here keeps the new install from starting while the uninstall
                            // is still running.
                            uninstallProcess.WaitForExit();
                            uninstallProcess.Dispose();
                            string execPath = rootPath + "\\Setup.msi";
                            // Opening an .msi goes through its shell file association, and
                            // Process.Start can return null, hence the null-conditional Dispose.
                            Process installProcess = Process.Start(execPath);
                            installProcess?.Dispose();
                        }
                    }

                }
                else
                {
                    string execPath = rootPath + "\\Setup.msi";
                    Process installProcess = Process.Start(execPath);
                    installProcess?.Dispose();
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
          
        }
    }
}
