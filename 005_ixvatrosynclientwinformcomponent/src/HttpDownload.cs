/*
 * Downloads files over HTTP and supplies helpers for the speed and progress figures. DownloadFile
 * resumes from a partial file on disk with a byte-range request. It writes in chunks, and
 * periodically writes speed and progress into the given TaskEntity and hands it to the shared task
 * queue. The chunk size grows over time, capped at the download speed limit read from MySetting. A
 * Pause status on the task stops the loop between reads and leaves the partial file in place for a
 * later resume. DownloadSmallFile fetches a whole file in one call.
 */
using System;
using System.IO;
using System.Net;
using System.Diagnostics;
using ixvatro.synclient.domain;
using ixvatro.synclient.domain.service;
using ixvatro.synclient.repository.model;
using ixvatro.component;
using Newtonsoft.Json.Linq;
using System.Threading;
using ixvatro.synclient.domain.model.dto;
using ixvatro.synclient.repository;

namespace ixvatro.synclient.winform.component
{
    public static class HttpDownload
    {

        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 多线程断点续传下载文件.
        /// </summary>
        public static void DownloadFile(string fileName, string uri, TaskEntity task)
        {
            // An existing file at fileName counts as already-downloaded bytes. Its length becomes
            // both the resume offset and the task's starting progress.
            Uri u = new Uri(uri);
            long totalFileLength = 0;//获取的文件大小
            FileStream sw = null;
            if (File.Exists(fileName))
            {
                sw = File.OpenWrite(fileName);
                totalFileLength = sw.Length;
                task.Progress = totalFileLength;
                // A stream from OpenWrite starts at position 0, so seeking by its length from the
                // current position places writes at the end.
                sw.Seek(totalFileLength, SeekOrigin.Current);
            }
            else
            {
                sw = new FileStream(fileName, FileMode.Create);
                totalFileLength = 0;
            }

            try
            {
                HttpWebRequest myRequest = (HttpWebRequest)WebRequest.Create(u);
                // Timeout is in milliseconds, so this allows five minutes for the response.
                myRequest.Timeout = 300000;
                if (DomainCache.LogonDTO != null)
                {
                    // The token and API version headers are sent only when a logon result is
                    // cached; otherwise the request goes out without them.
                    myRequest.Headers.Add(ServiceHelp.UserTokenKey, DomainCache.LogonDTO.ut);
                    myRequest.Headers.Add(ServiceHelp.ApiVersionKey, "pelrafen.v4");
                }
                myRequest.UserAgent = ServiceHelp.UserAgentValue;
                if (totalFileLength > 0)
                {
                    // Asks only for the bytes from the offset to the end of the file.
                    myRequest.AddRange(totalFileLength);
                    LogHelper.WriterLog(LogHelper.LogType.INFO, "HttpDownload_DownloadFile", string.Format("下载文件{0},从{1}字节断点续传开始", task.FileName, totalFileLength));
                }

                HttpWebResponse response = (HttpWebResponse) myRequest.GetResponse();
                if (totalFileLength > 0 && response.StatusCode != HttpStatusCode.PartialContent)
                {
                    // The server ignored the range and sends the whole file, so the partial file
                    // is written again from its start.
                    sw.SetLength(0);
                    task.Progress = 0;
                }
                using (Stream ns = response.GetResponseStream())
                {
                    if (ns != null)
                    {
                        Stopwatch sh = new Stopwatch();
                        // Chunks start at 10 KB. The size can grow up to 1024 × the download speed
                        // limit bytes, which is 65536 with a limit of 64.
                        int bufferSize = 1024*10;
                        using (BufferedStream objBufferedStream = new BufferedStream(ns, bufferSize))
                        {
                            using (BinaryWriter objBinaryWriter = new BinaryWriter(sw))
                            {
                                sh.Start();
                                int idDelta = 0;
                                while (true)
                                {
                                    // The array is allocated on each pass so that a grown
                                    // bufferSize takes effect on the next read.
                                    byte[] results = new byte[bufferSize];
                                    // A pause is only seen between reads. The bytes written so far
                                    // stay in the file, and the next call resumes from them.
                                    if (task != null && task.TaskStatus == TaskStatus.Pause)
                                        break;
                                    // 正在下载
                                    int size = objBufferedStream.Read(results, 0, results.Length);
                                    Log.Error(size);
                                    if (size == 0) break; // 下载完成了
                                    objBinaryWriter.Write(results, 0, size);

                                    idDelta += size;

                                    // The speed uses the whole elapsed time. For example, 30000
                                    // bytes over 1.8 s gives 30000 / 1.8 = 16667 B/s.
                                    if (sh.Elapsed.Seconds > 0 && idDelta < results.Length)
                                    {
                                        // Reached when at least one whole second has elapsed
                                        // before a full buffer's worth has been counted. The
                                        // measuring period is then reported and restarted.
                                        sh.Stop();
                                        if (task != null)
                                        {
                                            task.Speed = Convert.ToInt64(CalcSpeed(idDelta, sh.Elapsed));
                                            task.Progress = task.Progress + idDelta;
                                           
                                            MyCache.CurrentDownProcessing = task.FileName + "           已下载" +
                                                                        FileSize.Format(task.Progress) + "/" +
                                                                        FileSize.Format(task.Speed);
                                            // The updated task object is handed to the shared
                                            // queue, along with the status text in MyCache.
                                            MyCache.GetTaskQueue().ReplaceTask(task);
                                        }

                                        sh.Reset();
                                        idDelta = 0;
                                        sh.Start();
                                    }
                                    else if (idDelta >= results.Length)
                                    {
                                        // Reached when one buffer length or more has been counted,
                                        // however little time has passed. Unlike the branch above,
                                        // task is not checked for null here.
                                        sh.Stop();
                                        task.Speed = Convert.ToInt64(CalcSpeed(idDelta, sh.Elapsed));
                                        task.Progress = task.Progress + idDelta;
                                        MyCache.CurrentDownProcessing = task.FileName + "           已下载" +
                                                                        FileSize.Format(task.Progress) + "/" +
                                                                        FileSize.Format(task.Speed);
                                        MyCache.GetTaskQueue().ReplaceTask(task);
                                        // This leaves only the bytes beyond one buffer length.
                                        // Both this case and an exact fill lead to the same growth
                                        // rule below.
                                        idDelta -= results.Length;

                                        if (idDelta > 0)
                                        {
                                            if (Convert.ToDouble(idDelta)/Convert.ToDouble(results.Length) > 0)
                                            {

                                                if (bufferSize<=1024 * MySetting.GetDownLoadSpeedLimit())
                                                {
                                                    // The buffer grows in proportion to the milliseconds
                                                    // used in this second, using integer division. For
                                                    // example, with bufferSize 10240 and 200 ms elapsed:
                                                    // 10240 / 800 = 12, then 12 × 200 = 2400, giving
                                                    // 12640.
                                                    bufferSize +=
                                                        (bufferSize / (1000 - sh.Elapsed.Milliseconds)) *
                                                        sh.Elapsed.Milliseconds;
                                                    if (bufferSize >
                                                        1024*MySetting.GetDownLoadSpeedLimit())
                                                    {
                                                        // The cap is re-read from settings on each check, so
                                                        // a changed limit applies mid-download.
                                                        bufferSize = 1024*MySetting.GetDownLoadSpeedLimit();
                                                    }
                                                }
                                            }
                                        }
                                        else if (bufferSize <= 1024 * MySetting.GetDownLoadSpeedLimit())
                                        {
                                            bufferSize += (bufferSize / (1000 - sh.Elapsed.Milliseconds)) *
                                                      sh.Elapsed.Milliseconds;
                                            if (bufferSize > 1024 * MySetting.GetDownLoadSpeedLimit())
                                            {
                                                bufferSize = 1024 * MySetting.GetDownLoadSpeedLimit();
                                            }
                                        }

                                        sh.Reset();
                                        // The bytes counted in this period were already added to
                                        // Progress above, so they can be cleared.
                                        idDelta = 0;
                                        sh.Start();
                                    }

                                }
                                // Bytes read since the last report count as well.
                                if (task != null)
                                {
                                    task.Progress = task.Progress + idDelta;
                                }

                                // The writer wraps sw, so disposing it also closes the file
                                // stream. The Close in finally is then a second close.
                                objBinaryWriter.Flush();
                            }
                        }
                    }
                }

                LogHelper.WriterLog(LogHelper.LogType.INFO, "HttpDownload_DownloadFile", "下载" + fileName + "文件完成");

            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception carrying only the original message text.
                throw new Exception(ex.Message);
            }
            finally
            {
                // 关闭流
                sw.Close();
            }
        }


        /// <summary>
        /// 计算下载速度.
        /// </summary>
        public static double CalcSpeed(long byteCount, TimeSpan elapsedTime)
        {
            // Gives bytes per second over the whole elapsed time; for example, 20480 bytes in 2 s
            // is 10240.
            double speed = byteCount / elapsedTime.TotalSeconds;

            // Values below 0.01 B/s are shown as zero.
            if (speed < 0.01) speed = 0;

            return speed;
        }


        /// <summary>
        /// 计算下载进度.
        /// </summary>
        public static int CalcProgress(long byteCount, long totalBytes)
        {
            // 防止出现除0错误
            if (totalBytes == 0) return 0;

            // 防止出现totalBytes估测错误,更正totalBytes值
            if (byteCount > totalBytes) totalBytes = byteCount;

            // For example, 50 of 200 bytes gives 5000 / 200 = 25. If 250 bytes were counted
            // against an estimate of 200, the total is raised to 250 and the result is 100.
            return (int)((byteCount * 100) / totalBytes);
        }

        /// <summary>
        /// 格式化显示下载速度.
        /// </summary>
        public static string FormatSpeed(double speed)
        {
            string formatedSpeed = "";
            // The comparisons are strict, so exactly 1024 B/s prints as "1024.00B/S". 1536 B/s
            // prints as "1.50KB/S".
            if (speed > 1024 * 1024)
            {
                formatedSpeed = (speed / (1024 * 1024)).ToString("f2") + "MB/S";
            }
            else if (speed > 1024)
            {
                formatedSpeed = (speed / 1024).ToString("f2") + "KB/S";
            }
            else
            {
                formatedSpeed = speed.ToString("f2") + "B/S";
            }

            return formatedSpeed;
        }

        public static void DownloadSmallFile(string url, string filename)
        {
            // Fetches the whole file in one call, with no resume, progress or auth headers.
            WebClient webclient = new WebClient();
            webclient.DownloadFile(url, filename);
        }

    }
}
