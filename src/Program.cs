/*
 * After the user agrees, sets a value under a per-user registry key if that key exists, writes the
 * embedded OCX and a script chosen by operating system bitness into the temp folder, and runs that
 * script elevated and hidden. The script starts only after both files are written and closed. Any
 * exception, including a nonzero script exit code, is reported in one error box instead of the
 * success box.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace MSCOMM32
{
    class Program
    {
        static void Main(string[] args)
        {
            var Resume = true;
            // Answering No ends the program with nothing written or run.
            if (MessageBox.Show("Would you like to update MSCOMM32.OCX?", "MSCOMM32.OCX Update", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                try
                {
                    // The key is opened writable so SetValue can succeed; if the key does not
                    // exist, the registry step is skipped and the rest still runs.
                    RegistryKey STARLOGV4 = Registry.CurrentUser.OpenSubKey(@"Software\VB and VBA Program Settings\STARLOGV4\Settings", true);
                    if (STARLOGV4 != null)
                    {
                        // The value is stored as the string "64", not as a number.
                        STARLOGV4.SetValue("MAX_COMM_PORT", "64");
                        STARLOGV4.Close();
                    }

                    var TempPath = Path.GetTempPath();
                    // FileMode.Create replaces any earlier copy left in the temp folder.
                    using (FileStream fsSrc = new FileStream(TempPath + "MSCOMM32.OCX", FileMode.Create, FileAccess.ReadWrite))
                    {
                        // GetManifestResourceStream returns null for a name that is not embedded;
                        // CopyTo then throws, and the catch shows that message.
                        using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream("MSCOMM32.MSCOMM32.OCX"))
                        {
                            resource.CopyTo(fsSrc);
                        }
                        fsSrc.Close();
                    }

                    using (FileStream fsDst = new FileStream(TempPath + "MSCOMM32.cmd", FileMode.Create, FileAccess.ReadWrite))
                    {
                        var is64Bit = Environment.Is64BitOperatingSystem;
                        if (is64Bit == false)
                        {
                            using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream("MSCOMM32.x86.cmd"))
                            {
                                resource.CopyTo(fsDst);
                            }
                        }
                        else if (is64Bit == Resume)
                        {
                            using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream("MSCOMM32.x64.cmd"))
                            {
                                resource.CopyTo(fsDst);
                            }
                        }
                        fsDst.Close();
                    }

                    Process proc = new Process();
                    ProcessStartInfo procInfo = new ProcessStartInfo(TempPath + "MSCOMM32.cmd");
                    procInfo.UseShellExecute = true;
                    procInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    // With UseShellExecute, the "runas" verb asks Windows for elevation; declining
                    // the prompt makes Start throw, which the catch reports.
                    procInfo.Verb = "runas";
                    proc.StartInfo = procInfo;
                    proc.Start();
                    // The success message waits for the script to end; a script that fails is
                    // shown as an error.
                    proc.WaitForExit();
                    var exitCode = proc.ExitCode;
                    proc.Close();
                    if (exitCode != 0)
                    {
                        throw new Exception("MSCOMM32.cmd ended with exit code " + exitCode);
                    }

                    // The OK and Cancel choices are not read; either one just closes the box.
                    MessageBox.Show("MSCOMM32.OCX update was successful", "MSCOMM32.OCX Update", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                }
                catch (Exception e)
                {
                    // Only the exception message is shown, without its type or stack trace.
                    MessageBox.Show(e.Message, "MSCOMM32.OCX Update", MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
                }
            }
        }
    }
}
