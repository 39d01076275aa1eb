/*
 * Static helpers for an updater: gzip and un-gzip single files, mirror a source folder tree into a
 * target folder while optionally backing up the files it overwrites, split SQL scripts on a
 * separator line, hash files with MD5, convert between bytes and hex, parse strings into typed
 * values, and find and end running processes. The process helpers keep only processes whose
 * executable sits directly in UpdaterContext.Instance.ApplicationPath, so that shared context must
 * be set before GetNeedKillProcess or KillProcesses runs. Most file and process failures are
 * written to TraceManager. Some are then rethrown, while the process lookups swallow them and
 * return null.
 */
namespace Melrovik.Client.AutoUpdater {
    #region using directives

    using System;
    using System.IO;
    using System.Security.Permissions;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;
    using System.Text;
    using System.Diagnostics;
    using System.IO.Compression;

    #endregion using directives
    #region Class GlobalHelper

    public class GlobalHelper {

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="destinationFile"></param>
        public static void CompressFile(string sourceFile, string destinationFile) 
        {
            // A missing source throws FileNotFoundException; later errors are logged and rethrown.
            if (!File.Exists(sourceFile))
                throw new FileNotFoundException();

            // These locals are declared outside the try so that the finally block can close
            // whichever streams were opened before a failure.
            byte[] sourceBytes = null;
            FileStream sourceFileStream = null;
            FileStream destinationFileStream = null;
            GZipStream destinationZippedStream = null;

            try
            {
                sourceFileStream = new FileStream(sourceFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                sourceBytes = new byte[sourceFileStream.Length];
                int numBytesRead = sourceFileStream.Read(sourceBytes, 0, sourceBytes.Length);

                // A single Read call must fill the whole buffer. If it returns fewer bytes, the
                // method throws rather than compressing a partial file.
                if (numBytesRead != sourceBytes.Length)
                {
                    throw new ApplicationException(); //"Unable to read the entire file
                }


                // FileMode.Create truncates an existing destination file.
                destinationFileStream = new FileStream(destinationFile, FileMode.Create, FileAccess.Write);
                // leaveOpen is true, so closing the gzip stream does not close the file stream,
                // and the finally block closes both.
                destinationZippedStream = new GZipStream(destinationFileStream, CompressionMode.Compress, true);
                destinationZippedStream.Write(sourceBytes, 0, sourceBytes.Length);
            }
            catch (Exception ex)
            {
                TraceManager.Error(ex.ToString());
                throw;
            }
            finally
            {

                if (sourceFileStream != null)
                    sourceFileStream.Close();

                // The gzip stream is closed before its file stream so that the gzip trailer it
                // writes on close lands in a file that is still open.
                if (destinationZippedStream != null)
                    destinationZippedStream.Close();

                if (destinationFileStream != null)
                    destinationFileStream.Close();
            }
        }

        /// <summary>
        /// 解压缩文件
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="destinationFile"></param>
        public static void DecompressFile(string sourceFile, string destinationFile)
        {
            if (!File.Exists(sourceFile))
                throw new FileNotFoundException();

            FileStream sourceFileStream = null;
            FileStream destinationFileStream = null;
            GZipStream sourceZippedStream = null;

            try
            {
                // Read The File Into A Byte Array
                sourceFileStream = new FileStream(sourceFile, FileMode.Open);
                // leaveOpen is true here as well, so the file stream needs its own Close in the
                // finally block.
                sourceZippedStream = new GZipStream(sourceFileStream, CompressionMode.Decompress, true);

                // All decompressed output is gathered in memory before the destination is created.
                // A corrupt archive therefore throws before the destination file is touched.
                MemoryStream decompressed = new MemoryStream();
                byte[] buffer = new byte[4096];

                while (true)
                {
                    // Read returns 0 only at the end of the compressed data, which ends the loop.
                    int bytesRead = sourceZippedStream.Read(buffer, 0, buffer.Length);
                    if (bytesRead == 0)
                    {
                        break;
                    }
                    decompressed.Write(buffer, 0, bytesRead);
                }

                // FileMode.Create overwrites an existing destination.
                destinationFileStream = new FileStream(destinationFile, FileMode.Create);
                decompressed.WriteTo(destinationFileStream);
                destinationFileStream.Flush();
            }
            catch (Exception ex)
            {
                TraceManager.Error(ex.ToString());
                throw;
            }
            finally
            {
               
                if (sourceFileStream != null) 
                    sourceFileStream.Close();

                if (sourceZippedStream != null) 
                    sourceZippedStream.Close();
                
                if (destinationFileStream != null) 
                    destinationFileStream.Close();
            }
        }

        /// <summary>
        /// Copies every subdirectory and file under srcFolder into destFolder at the same relative
        /// path, overwriting existing files. When bakFolder is non-empty, each destination file
        /// that is about to be overwritten is first copied into bakFolder at that relative path.
        /// Entries are skipped when their extension equals excludeExtension or their name equals
        /// one of excludeFiles, both compared case-insensitively. Every step is appended to a log,
        /// which goes to TraceManager.Info on success or to TraceManager.Error together with the
        /// exception.
        /// </summary>
        public static void CopyFolder(string srcFolder, string destFolder, string bakFolder,string excludeExtension, params string[] excludeFiles)
        {
            StringBuilder log = new StringBuilder();
            try
            {
                log.AppendFormat("GlobalHelper.CopyFolder(   \r\nsrcFolder:{0},  \r\ndestFolder:{1},  \r\nbakFolder:{2},  \r\nexcludeExtension:{3},  \r\nexcludeFiles:{4}) \r\n", srcFolder, destFolder, bakFolder, excludeExtension, string.Join(";", excludeFiles));
                log.Append("\r\n");
                log.AppendFormat("!Directory.Exists(destFolder:{0}) \r\n", destFolder);
                if (!Directory.Exists(destFolder))
                {
                    log.AppendFormat("Directory.CreateDirectory(destFolder:{0}) \r\n", destFolder);
                    Directory.CreateDirectory(destFolder);
                }
                log.AppendFormat("!string.IsNullOrEmpty(bakFolder:{0}) && !Directory.Exists(bakFolder:{1}) \r\n", bakFolder, bakFolder);
                if (!string.IsNullOrEmpty(bakFolder) && !Directory.Exists(bakFolder))
                {
                    log.AppendFormat("Directory.CreateDirectory(destFolder:{0}) \r\n", bakFolder);
                    Directory.CreateDirectory(bakFolder);
                }

                log.AppendFormat("!Directory.Exists(srcFolder:{0}) \r\n", srcFolder);
                // A missing srcFolder is created, so an absent source gives an empty copy rather
                // than an exception.
                if (!Directory.Exists(srcFolder))
                {
                    log.AppendFormat("Directory.CreateDirectory(srcFolder:{0}) \r\n", srcFolder);
                    Directory.CreateDirectory(srcFolder);
                }
                log.Append("\r\n");
                //目录
                string[] allDirs = Directory.GetDirectories(srcFolder, "*", SearchOption.AllDirectories);
                log.AppendFormat("allDirs:{0} \r\n\r\n", string.Join(";", allDirs));
                //文件
                string[] allFiles = Directory.GetFiles(srcFolder, "*.*", SearchOption.AllDirectories);
                log.AppendFormat("allFiles:{0} \r\n\r\n", string.Join(";", allFiles));
                //整合
                string[] entires = new string[allDirs.Length + allFiles.Length];
                allDirs.CopyTo(entires, 0);
                allFiles.CopyTo(entires, allDirs.Length);
                log.AppendFormat("entires:{0} \r\n\r\n", string.Join(";", entires));
                string entiry = "";//相对路径
                string path = "";//目标路径
                string bakPath = "";//备份路径
                bool isExcludeFile = false;

               
                //遍历
                foreach (string entiryTemp in entires)
                {
                    log.AppendFormat("entiry:{0} \r\n", entiryTemp);

                    // The extension includes its dot and is compared case-insensitively. For
                    // example, excludeExtension ".pdb" matches "a.PDB". Directory names that
                    // contain a dot are tested the same way.
                    if (!string.IsNullOrEmpty(excludeExtension) && Path.GetExtension(entiryTemp).ToUpper() == excludeExtension.ToUpper())
                    {
                        continue;
                    }                      
                    //排除文件
                    if (excludeFiles != null && excludeFiles.Length > 0)
                    {
                        // The match is on the bare name only, so an excluded name is skipped at
                        // any depth of the tree, whether it names a file or a directory.
                        isExcludeFile = false;
                        foreach (var item in excludeFiles)
                        {
                            if (Path.GetFileName(entiryTemp).ToUpper() == item.ToUpper())
                            {
                                isExcludeFile = true;
                                break;
                            }
                        }
                    }

                    if (isExcludeFile)
                        continue;

                    // This takes the relative path, for example srcFolder "C:\new" and entry
                    // "C:\new\bin\a.dll" give "bin\a.dll" and a destination of
                    // destFolder\bin\a.dll. The +1 skips the separator, so srcFolder must be
                    // passed without a trailing separator.
                    entiry = entiryTemp.Substring(srcFolder.Length + 1);
                    path = Path.Combine(destFolder, entiry);
                    if (!string.IsNullOrEmpty(bakFolder))
                    {
                        bakPath = Path.Combine(bakFolder, entiry);
                    }



                    // Any entry that is not an existing file is treated as a directory.
                    if (File.Exists(entiryTemp))
                    {
                        // The backup is taken only when the destination already exists and before
                        // it is overwritten, so bakFolder ends up holding the previous version.
                        if (!string.IsNullOrEmpty(bakPath) && File.Exists(path))
                        {
                            log.AppendFormat("File.Copy({0}, {1}, true) \r\n",path,bakPath);
                            File.Copy(path, bakPath, true);
                        }
                        log.AppendFormat("File.Copy({0}, {1}, true) \r\n", entiryTemp, path);
                        File.Copy(entiryTemp, path, true);
                    }
                    else
                    {
                        // Directory entries are created in the backup tree as well as the
                        // destination tree, so later file copies into these subfolders have a
                        // parent.
                        if (!string.IsNullOrEmpty(bakPath) && !Directory.Exists(bakPath))
                        {
                            log.AppendFormat("Directory.CreateDirectory(bakPath:{0}) \r\n", bakPath);
                            Directory.CreateDirectory(bakPath);
                        }
                        log.AppendFormat("!Directory.Exists(destPath:{0}) \r\n", path);
                        if (!Directory.Exists(path))
                        {
                            log.AppendFormat("Directory.CreateDirectory(destPath:{0}) \r\n", path);
                            Directory.CreateDirectory(path);
                        }
                        
                    }

                    log.Append("\r\n");
                
                }
                TraceManager.Info(log.ToString());
            }
            catch (Exception ex)
            {
                // The log shows the steps completed up to the failure.
                TraceManager.Error(ex, log.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// 读取一个SQL语句源文件，并分拆成一个逐条SQL语句的数组。
        /// </summary>
        /// <param name="script">SQL语句源文件</param>
        /// <param name="batchIndicator">SQL语句批次间隔符</param>
        /// <returns>SQL语句数组</returns>
        public static IEnumerable<String> SplitByBatchIndecator(String script, String batchIndicator)
        {
            // batchIndicator is placed into the pattern unescaped, so any regex syntax in it takes
            // effect. Multiline makes ^ and $ match at line boundaries, so only a line holding
            // just the separator, in any case and with surrounding whitespace, splits the script.
            // For example, "A\nGO\nB" with "GO" gives "A" and "B".
            Regex regex = new Regex(@"^\s*" + batchIndicator + @"\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

            String[] parts = regex.Split(script);

            for (int i = 0; i < parts.Length; i++)
            {
                // Pieces are trimmed but not filtered, so text ending with a separator line yields
                // a final empty string. Splitting runs only when the result is first enumerated.
                yield return parts[i].Trim();
            }
        }

        /// <summary>
        /// 获取文件的MD5值
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string MD5File(string fileName)
        {
            // A missing file gives an empty string rather than an exception.
            if (!File.Exists(fileName))
                return string.Empty;

            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(fs);
                md5.Clear();
                // BitConverter gives the form "AB-CD-..."; removing the dashes leaves 32 uppercase
                // hex characters.
                return System.BitConverter.ToString(retVal).Replace("-", ""); 
            }
        }


        /// <summary>
        /// To hex string.
        /// </summary>
        /// <param name="binary">Binary data.</param>
        /// <returns>Hex string.</returns>
        public static String ToHexString(Byte[] binary)
        {
            StringBuilder result = new StringBuilder();
            // Each byte becomes exactly two uppercase digits: values 0 to 15 get a leading zero,
            // so 10 becomes "0A" and 255 becomes "FF".
            foreach (Byte b in binary)
                if (b > 15)
                    result.AppendFormat("{0:X}", b);
                else
                    result.AppendFormat("0{0:X}", b);
            return result.ToString();
        }
        /// <summary>
        /// From hex string (bytes are sequential) to binary.
        /// </summary>
        /// <param name="hex">Hex string.</param>
        /// <returns>Binary data.</returns>
        public static Byte[] FromHexString(String hex)
        {
            if (hex == null || hex.Length < 1)
                return new Byte[0];

            // For an odd length the last character is ignored, so "ABC" gives the single byte
            // 0xAB.
            Int32 length = hex.Length / 2;
            Byte[] result = new Byte[length];
            length = length * 2;
            for (Int32 i = 0; i < length; i++)
            {
                String s = hex.Substring(i, 2);
                // A pair that is not valid hex makes Int32.Parse throw a FormatException.
                Int32 n = Int32.Parse(s, NumberStyles.HexNumber);
                result[i / 2] = (Byte)n;
                // This extra increment plus the loop's own moves i forward by two, so i stays even
                // and i / 2 is the byte index.
                i++;
            }
            return result;
        }

        /// <summary>
        /// 转换值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="valueType"></param>
        /// <returns></returns>
        public static object ConvertTo(string value, Type valueType)
        {
            
            // Enum values may be "0x"-prefixed hex, a decimal integer, or a name matched
            // case-insensitively.
            if (valueType.IsEnum)
            {
                int intValue = 0;
                if (value.StartsWith("0x") || value.StartsWith("0X"))
                {
                    string val = value.Substring(2);
                    // At most 8 hex digits are allowed, which is 32 bits. Int32.Parse reads them
                    // as two's complement, so "0xFFFFFFFF" becomes -1.
                    if (val.Length > 8)
                        throw new FormatException("Flag HexToLong: " + value);

                    intValue = Int32.Parse(val, NumberStyles.HexNumber);
                    return Enum.ToObject(valueType, intValue);
                }
                else if (Int32.TryParse(value, out intValue))
                {
                    return Enum.ToObject(valueType, intValue);
                }
                else
                {
                    return Enum.Parse(valueType, value, true);
                }
            }
            else if (valueType == typeof(TimeSpan))
            {
                return TimeSpan.Parse(value);
            }
            else if (valueType == typeof(bool))
            {
                // Only "true", "false", "1" and "0" are accepted, in any case. Every other string
                // throws.
                switch (value.ToLower())
                {
                    case "true":
                    case "1":
                        return true;
                    case "false":
                    case "0":
                        return false;
                    default:
                        throw new FormatException("parse bool value failed:"+value); 
                }
            }
            // All other types go through Convert.ChangeType, and any failure is replaced by a
            // FormatException naming the target type.
            try
            {
                return Convert.ChangeType(value, valueType);
            }
            catch(Exception)
            {
                throw new FormatException(string.Format("Convert Failed <{1}>:{0}", value, valueType.Name));
            }
        }

        /// <summary>
        /// 类型转换
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T ConvertTo<T>(string value)
        {
            // The cast is an unboxing to T, which works because the value was produced for
            // typeof(T).
            return (T)ConvertTo(value, typeof(T));
        }

        /// <summary>
        /// 类型转换
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T ConvertTo<T>(object value)
        {
            // The object goes through its ToString text, so a boxed integer 1 converts to bool
            // true by way of "1". A null value throws before any conversion.
            return ConvertTo<T>(value.ToString());
        }

        /// <summary>
        /// 获取进程
        /// </summary>
        /// <param name="pid"></param>
        /// <returns></returns>
        public static Process GetProcessById(int pid)
        {
            Process p = null;
            // A pid with no running process makes the lookup throw. That is logged, and null is
            // returned, so callers must check for null.
            try
            {
                p = Process.GetProcessById(pid);
            }
            catch (Exception ex)
            {
                TraceManager.Error(ex, "GlobalHelper.GetProcessById");
            }
            return p;
        }

        /// <summary>
        /// 获取进程
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Process[] GetProcessesByName(string name)
        {
            Process[] processes = null;
            // When no process matches, the result is an empty array. It is null only if the lookup
            // itself threw.
            try
            {
                processes = Process.GetProcessesByName(name);
            }
            catch (Exception ex)
            {
                TraceManager.Error(ex, "GlobalHelper.GetProcessesByName");
            }
            return processes;
        }

        /// <summary>
        /// 关闭应用程序
        /// </summary>
        /// <param name="processes"></param>
        /// <param name="path"></param>
        public static void KillProcesses(Process[] processes, string path)
        {
            string mainModuleFileName = string.Empty;
            try
            {
                // A Win32Exception, as when MainModule cannot be read, is logged and rethrown. Other
                // failures, such as a process that will not exit, are logged, and the remaining
                // processes are not handled.
                if (processes != null)
                {
                    foreach (Process p in processes)
                    {
                        // MainModule is read before filtering, so every process in the array is
                        // opened, including ones from other directories.
                        mainModuleFileName = p.MainModule.FileName;
                        if (!IsSameDirectory(mainModuleFileName,UpdaterContext.Instance.ApplicationPath))
                            continue; 
                        try
                        {
                            // 发送关闭进程
                            p.Kill();
                            // Waits up to 60000 ms, one minute, for each process to exit.
                            p.WaitForExit(60000);
                        }
                        catch (Exception ex)
                        {
                            TraceManager.Error(ex, "KillProcesses.Kill");
                        }
                        if (!p.HasExited)
                        {
                            throw new Exception(string.Format("Process kill fail,id:{0} path:{1}", p.Id, path));
                        }
                    }//foreach
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                TraceManager.ErrorFmt(ex, "NativeErrorCode:{0} Process.MainModule.FileName:{1}", ex.NativeErrorCode, mainModuleFileName);
                throw;
            }
            catch (Exception ex)
            {
                TraceManager.Error(ex, "KillProcesses");
            }
        }
        /// <summary>
        /// 关闭应用程序
        /// </summary>
        /// <param name="processName"></param>
        /// <param name="appPath"></param>
        public static void KillProcesses(string processName, string appPath)
        {
            // When the name lookup fails and returns null, KillProcesses does nothing.
            Process[] processes = GetProcessesByName(processName);
            KillProcesses(processes, appPath);
        }


        /// <summary>
        /// 获取更新名称
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string GetUserUpdateName(DateTime dt)
        {
            // Gives a 14-digit timestamp made of a four-digit year followed by zero-padded month,
            // day, 24-hour hour, minute and second, so later times sort higher both as text and as
            // numbers.
            return dt.ToString("yyyyMMddHHmmss");
        }

        public static long ConvertUpdateVersion(DateTime dt)
        {
            // Fourteen digits fit in a long, so comparing these values orders updates by time.
            return Convert.ToInt64(GetUserUpdateName(dt));
        }

        /// <summary>
        /// 获取需要关闭的进程
        /// </summary>
        /// <returns></returns>
        public static Process[] GetNeedKillProcess()
        {
            // Gathers processes under the configured name and under a second fixed name.
            // MergerArray drops either result if it is null.
            Process[] clientProcesses = GlobalHelper.GetProcessesByName(UpdaterContext.Instance.Args.ProcessName);
            Process[] vshostProcesses = GlobalHelper.GetProcessesByName("HouseClient.vshost");
            Process[] allProcess = MergerArray(clientProcesses,vshostProcesses);
            List<Process> needKillProcess = new List<Process>();
            if(allProcess != null)
            {
                foreach (var p in allProcess)
                {
                    if(IsSameDirectory(p.MainModule.FileName, UpdaterContext.Instance.ApplicationPath))
                    {
                        needKillProcess.Add(p);
                    }
                }
            }
            // Returns an empty array when nothing is found in the application directory.
            return needKillProcess.ToArray();
        }

        /// <summary>
        /// Compares the directory of appFullName, case-insensitively, with
        /// UpdaterContext.Instance.ApplicationPath as exact strings. For example, "C:\App\x.exe"
        /// matches "c:\app" but not "C:\App\".
        /// </summary>
        public static bool IsSameDirectory(string appFullName, string applicationPath)
        {
            return string.Compare(Path.GetDirectoryName(appFullName), UpdaterContext.Instance.ApplicationPath,true) == 0;
        }

        /// <summary>
        /// Works in two passes: the first sums the lengths of the non-null arrays, the second
        /// copies them in argument order. For example, {1,2}, null and {3} give {1,2,3}, and all
        /// nulls give an empty array.
        /// </summary>
        public static T[] MergerArray<T>(params T[][] arrayParams)
        {
            int total = 0;
            foreach(T[] temp in arrayParams)
            {
                if (temp != null)
                {
                    total += temp.Length;
                }
            }
            int index = 0;
            T[] array = new T[total];
            foreach (T[] temp in arrayParams)
            {
                if (temp != null)
                {
                    temp.CopyTo(array, index);
                    index += temp.Length;
                }
            }
            return array;
        }
    }

    #endregion Class GlobalHelper
}
