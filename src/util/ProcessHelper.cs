/*
 * Finds, kills and starts processes by their exe file name. The process name plus ".exe" is
 * compared with the given name, both lowercased with the current culture, so "App.EXE" matches a
 * process named app. IsProcessExisted and QuitProcess log any exception and return false.
 * StartProcessByPro runs the named file from the configured target program folder.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.Globalization;
using System.Security;
using System.Security.Permissions;
using vs.com.dalbero.quabenex.telrerel.dci.ped.itf;
using vs.com.dalbero.gardenor.fdr.config;

namespace vs.com.dalbero.gardenor.fdr.util
{
    class ProcessHelper
    {
        /// <summary>
        /// 检查指定进程是否存在
        /// </summary>
        /// <param name="processName">进程名称(带exe后缀)</param>
        /// <returns>存在：true;不存在：false</returns>

        [SecurityCritical(SecurityCriticalScope.Everything), EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public static bool IsProcessExisted(String processName)
        {
            try
            {
                foreach (Process p in Process.GetProcesses())
                {
                    // Process.ProcessName has no file extension, hence the added ".exe". The
                    // method returns at the first match.
                    if (p.ProcessName.ToLower(System.Globalization.CultureInfo.CurrentCulture) + ".exe" == processName.ToLower(System.Globalization.CultureInfo.CurrentCulture))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                DDSHelper.Log(DCILogLevel.failure, "檢查進程是否存在失敗：" + ex.Message + ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// 杀掉指定进程
        /// </summary>
        /// <param name="processName">进程名称(带exe后缀)</param>
        /// <returns>成功:true; 失败:false</returns>

        [SecurityCritical(SecurityCriticalScope.Everything), EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public static bool QuitProcess(String processName)
        {
            try
            {
                foreach (Process p in Process.GetProcesses())
                {
                    if (p.ProcessName.ToLower(System.Globalization.CultureInfo.CurrentCulture) + ".exe" == processName.ToLower(System.Globalization.CultureInfo.CurrentCulture))
                    {
                        // Only the first matching process is killed, and the method returns true
                        // right after Kill. Other processes with the same name keep running.
                        for (int i = 0; i < p.Threads.Count; i++)
                        {
                            p.Threads[i].Dispose();
                        }
                        p.Kill();

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                DDSHelper.Log(DCILogLevel.failure, "殺掉指定進程失敗：" + ex.Message + ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// 启动指定进程
        /// </summary>
        /// <param name="pName">进程名称(带exe后缀)</param>
        /// <returns>成功：true; 失败:false</returns>

        [SecurityCritical(SecurityCriticalScope.Everything), EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public static bool StartProcessByPro(String pName)
        {
            try
            {
                // The using block disposes only this Process object; the program it started keeps
                // running.
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = ConstData.TargetProgramPath + "\\" + pName;
                    process.StartInfo.LoadUserProfile = true;
                    process.Start();
                }
                // True means only that Start did not throw; nothing checks whether the program
                // keeps running afterwards.
                return true;
            }
            catch (Exception ex)
            {
                DDSHelper.Log(DCILogLevel.failure, "使用啟動指定進程失敗：" + ex.Message + ex.StackTrace);
            }
            return false;
        }
    }
}
