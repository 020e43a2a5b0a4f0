/*
 * Downloads a remote file into a hidden temporary file next to the target, either as one stream or
 * as several byte ranges fetched in parallel, and then moves or copies it into place. Process asks
 * the subclass for the download details and runs DownloadFile. DownloadFile builds the URL, splits
 * the file with SetFileParts and runs one DownloadFilePart per part on the thread pool. The part
 * workers, CalcProgress and a 60-second timer all share DownloadPartsProgress. The timer saves
 * those positions into the in-progress database record so a later run can resume. All HTTP traffic
 * goes through ExecuteWebRequest, which adds credentials, retries once after a token error and
 * turns other failures into exceptions through ProcessWebException. StartStreaming reuses that
 * request path to hand a ranged response stream to a caller.
 */
using DorviVio.Windows.FileActivity.Exceptions.FileActivity;
using DorviVio.Windows.FileActivity.Tasks.Models;
using DorviVio.Windows.FileActivity.ViewModel.FileActivity;
using DorviVio.Windows.Common;
using DorviVio.Windows.Common.Config;
using DorviVio.Windows.Common.Data;
using DorviVio.Windows.Common.SoapResults;
using DorviVio.Windows.Common.Soap;
using DorviVio.Windows.LocalStore;
using GalsaRio.Common.Utils;
using COM_Constants = GalsaRio.Common.Constants;
using DorviVio.Windows.Common.Utils;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GalsaRio.Common;
using GalsaRio.Common.WinApi;
using GalsaRio.Log;
using DorviVio.Windows.FileActivity.Interfaces;

namespace DorviVio.Windows.FileActivity.Tasks
{
    public abstract class DownloadTask : FileActivityTask
    {
        /// <summary>
        /// Size in bytes of the read buffer; each running part allocates its own buffer of this
        /// size.
        /// </summary>
        public static int UP_DOWN_LOAD_BUFFER_SIZE = 1024000; //1000KB Buffer;
        /// <summary>
        /// Joins the per-part positions into the string stored in the record's OldName, for example
        /// "0_3333333_6666666" for three parts.
        /// </summary>
        private static string SEPARATOR = "_";
        private static string[] SEPARATOR_ARR = new string[] { SEPARATOR };
        /// <summary>
        /// One slot per part holding the absolute temp-file position that part has reached. Each
        /// part thread writes only its own slot, while CalcProgress and the save timer read all of
        /// them.
        /// </summary>
        private long[] DownloadPartsProgress;
        /// <summary>
        /// Public and static, so every download task uses the same part count unless a file is
        /// small or forced to a single part.
        /// </summary>
        public static int DownloadThreads = 3;
        /// <summary>
        /// Given in megabytes and multiplied by 1024 * 1024 in DownloadFile, so with the default of
        /// 1 any file under 1,048,576 bytes is fetched as one part.
        /// </summary>
        public static int DownloadThreadsMinSize = 1; //MB

        private IDbContextHelper _dbContextHelper;
        private SoapManager _soapManager;

        /// <summary>
        /// In-progress record for the current file, loaded or created in DownloadFile and read
        /// later by SaveMemoryToDB from the timer thread.
        /// </summary>
        private ESFiles dlFile;
        /// <summary>
        /// Evaluated on every access by calling the helper's DownloadsDb method.
        /// </summary>
        protected DownloadsDbContext dFiles => _dbContextHelper.DownloadsDb();
        private static int INTERVAL = (int)TimeSpan.FromSeconds(60).TotalMilliseconds; //60 seconds
        /// <summary>
        /// Created only after the parts are set up and stopped with Change(-1, -1), both when the
        /// download finishes and in the finally block.
        /// </summary>
        private Timer saveTimer;

        /// <summary>
        /// Path segment placed between the service URL and the query string in BuildDownloadUrl.
        /// </summary>
        protected abstract string RemoteHandlerName { get; }

        /// <summary>
        /// Marks the task's processing status as Downloading; the work itself starts in Process.
        /// </summary>
        public DownloadTask(FileActivityItem item, IDbContextHelper dbContextHelper, SoapManager soapManager) : base(item)
        {
            _dbContextHelper = dbContextHelper;
            statusProcessing = FileActivityStatus.Downloading;
            _soapManager = soapManager;
        }

        protected override void Process()
        {
            // Declared outside the try so the catch can log the local path; if GetDownloadInfo
            // itself threw, the path is logged as null.
            FileDownloadInfo downloadInfo = null;
            try
            {
                downloadInfo = GetDownloadInfo();
                DownloadFile(downloadInfo);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "filePath - {0}", downloadInfo?.LocalPath);

                // The exception is turned into a list and offered to ProcessDownloadExceptions.
                // When that returns false, the bare throw rethrows the original exception with its
                // stack trace.
                var exceptions = ExceptionUtil.GetExceptions(ex);
                bool processed = ProcessDownloadExceptions(exceptions);

                if (!processed) throw;
            }

        }

        /// <summary>
        /// Supplies server path, local path, size and flags. Both Process and StartStreaming call
        /// it first.
        /// </summary>
        protected abstract FileDownloadInfo GetDownloadInfo();

        /// <summary>
        /// By default nothing is handled, so every error reaching Process is rethrown unless a
        /// subclass overrides this.
        /// </summary>
        protected virtual bool ProcessDownloadExceptions(List<Exception> exceptions)
        {
            return false;
        }

        /// <summary>
        /// Runs the whole download. It sizes the file, restores saved part positions, fetches the
        /// parts in parallel, checks their results and then places the temp file at LocalPath with
        /// its timestamp set.
        /// </summary>
        protected virtual void DownloadFile(FileDownloadInfo fileInfo)
        {
            Logger.Info($"fileUrl - {fileInfo.ServerPath}, filePath - {fileInfo.LocalPath}");

            Item.ProgressPercent = 0;
            long currentLen = 0;
            {
                string md5HashBase64 = null;
                {
                    string destFolder = Path.GetDirectoryName(fileInfo.LocalPath);
                    if (!Directory.Exists(destFolder))
                    {
                        Directory.CreateDirectory(destFolder);
                    }
                }

                // The download is written here and stays hidden until it is complete; only then
                // does it replace LocalPath.
                string tempFile = fileInfo.LocalPath + COM_Constants.EXT_ESTEMP;

                BuildDownloadUrl(fileInfo, out string destUrl, out var isAd, out bool zip);
                using (var md5hasher = MD5.Create())
                {
                    // Checked before any network request, so a task cancelled early creates
                    // nothing on the server side.
                    if (cancellationTokenSource.Token.IsCancellationRequested)
                        return;

                    currentLen = 0;
                    {
                        // The temp file's length is only used further down, to check a stored
                        // record against the file actually on disk.
                        if (fileInfo.IsSupportResume && File.Exists(tempFile))
                        {
                            currentLen = (new FileInfo(tempFile)).Length;
                        }

                        // A size of zero or less means unknown, so the server is asked.
                        // GetServerFileSize returns the response ContentLength, which is -1 when
                        // the server sends none.
                        if (fileInfo.Size <= 0)
                        {
                            fileInfo.Size = GetServerFileSize(fileInfo, destUrl, zip, isAd);
                        }
                    }

                    // Parts open the file with OpenOrCreate and seek into it, so an empty hidden
                    // file is created first. If creation fails, any partial file is deleted and
                    // the error is rethrown.
                    if (!File.Exists(tempFile))
                    {
                        try
                        {
                            new FileStream(tempFile, FileMode.Create).Close();
                            File.SetAttributes(tempFile, FileAttributes.Hidden | FileAttributes.Archive);
                        }
                        catch (Exception e)
                        {
                            Logger.Error(e, "outStream open exception!");
                            try
                            {
                                File.Delete(tempFile);
                            }
                            catch
                            {

                            }
                            throw;
                        }
                    }

                    try
                    {
                        // With the defaults, a 10 MB file gets 3 parts, a 500 KB file gets 1 part,
                        // and any file flagged IsForceSinglePart also gets 1 part.
                        int parts = DownloadThreads;
                        var minDownloadSize = DownloadThreadsMinSize * 1024 * 1024;

                        if (fileInfo.Size < minDownloadSize || fileInfo.IsForceSinglePart)
                            parts = 1;

                        // A fresh all-zero array each run; saved values are copied into it only
                        // when the resume checks below pass.
                        DownloadPartsProgress = new long[parts];
                        if (dFiles != null)
                        {
                            // The record is looked up by relative path. A new record starts with
                            // all-zero positions, for example "0_0_0".
                            dlFile = dFiles.FindOneFileInProgressByName(Item.StorageItem.RelativePath);
                            if (dlFile == null)
                            {
                                dlFile = new ESFiles()
                                {
                                    FileName = Item.StorageItem.Title,
                                    OldName = string.Join(SEPARATOR, DownloadPartsProgress),
                                    FileURL = Item.StorageItem.FileUrl,
                                    IsFolder = false,
                                    Name = Item.StorageItem.RelativePath,
                                    ServerLMT = Item.StorageItem.Modified.ToUniversalTime().DateTimeToUnixTimestamp(),
                                    ServerSize = Item.StorageItem.ServerSize
                                };
                                dFiles.AddFileInProgress(dlFile);
                            }
                            else if (!string.IsNullOrEmpty(dlFile.OldName))
                            {
                                // Saved positions are reused only when the saved part count
                                // matches the current one and the temp file is at least as long as
                                // the last part's saved position. Example: saved
                                // "1000000_4000000_7000000" with a 10,000,000-byte temp file gives
                                // 10,000,000 >= 7,000,000, so all three are restored. An entry
                                // that fails to parse stays 0.
                                var lenParts = dlFile.OldName.ToString().Split(SEPARATOR_ARR, StringSplitOptions.None);
                                if (parts == lenParts.Length)
                                {
                                    try
                                    {
                                        currentLen = (new FileInfo(tempFile)).Length;
                                    }
                                    catch
                                    {
                                    }
                                    if (currentLen >= Convert.ToInt64(lenParts[lenParts.Length - 1]))
                                    {
                                        for (int i = 0; i < DownloadPartsProgress.Length; i++)
                                        {
                                            if (long.TryParse(lenParts[i], out long startAt))
                                            {
                                                DownloadPartsProgress[i] = startAt;
                                            }
                                        }
                                    }
                                }
                                // Rewrites the record from the array, so a record saved with a
                                // different part count is reset to zeros.
                                dlFile.OldName = string.Join(SEPARATOR, DownloadPartsProgress);
                            }
                            // Persists the new or updated record before any bytes are fetched.
                            dFiles.SaveChanges();
                        }

                        var filePartList = SetFileParts(destUrl, parts, fileInfo.Size, DownloadPartsProgress);

                        // Every INTERVAL milliseconds, SaveMemoryToDB writes the current positions
                        // so an interrupted download can resume from them.
                        saveTimer = new Timer(new TimerCallback(SaveMemoryToDB));
                        saveTimer.Change(INTERVAL, INTERVAL);

                        var tasks = new List<Task>();
                        filePartList.ForEach(fp =>
                        {
                            // The MD5 hasher is passed only when there is a single part. Parallel
                            // parts write out of order, while the hasher must see the bytes in
                            // sequence.
                            tasks.Add(Task.Run(() => DownloadFilePart(zip, isAd, fileInfo, tempFile, fp, filePartList, fileInfo.Size, filePartList.Count == 1 ? md5hasher : null)));

                        });
                        // Blocks until every part ends. If a part throws, WaitAll throws an
                        // AggregateException, which reaches Process after the finally block stops
                        // the timer.
                        Task.WaitAll(tasks.ToArray());


                        Item.ProgressPercent = 100;

                        var errorMessages = new List<string>();

                        // A part that ended without success, for example because it was cancelled
                        // or read fewer bytes than expected, contributes its message. Duplicate
                        // messages are removed before the exception is thrown.
                        filePartList.ForEach(fp =>
                        {
                            if (!fp.IsSuccess)
                            {
                                errorMessages.Add(fp.ErrorMessage);
                            }
                        });

                        if (errorMessages.Count > 0)
                        {
                            throw new FileActivityException(string.Join("\n", errorMessages.Distinct()));
                        }

                        // Returning here keeps both the in-progress record and the temp file.
                        if (cancellationTokenSource.Token.IsCancellationRequested)
                            return;

                        // The timer is stopped before the record is removed so that no new tick
                        // starts writing positions into it.
                        saveTimer.Change(-1, -1);
                        dFiles.RemoveFileInProgress(Item.StorageItem.RelativePath);

                    }
                    finally
                    {
                        // Runs on success, error and early return, so no timer stays active after
                        // DownloadFile exits.
                        if (saveTimer != null)
                        {
                            saveTimer.Change(-1, -1);
                            saveTimer = null;
                        }
                    }

                    Logger.Info("Download finished.");

                    try
                    {
                        // Only a single-part download fed the hasher. Reading Hash throws if the
                        // hash was never finalized, for example when a resumed part was already
                        // complete. That error is logged and md5HashBase64 stays null, so the hash
                        // comparison below cannot match.
                        if (DownloadPartsProgress == null || DownloadPartsProgress.Length == 1)
                        {
                            md5HashBase64 = Convert.ToBase64String(md5hasher.Hash);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, " +++++ MD5Hash Error!");
                    }

                    // An existing local file whose hash equals the downloaded data is kept, and
                    // the temp file is dropped. Otherwise, on an DorviVio path, the old file is
                    // deleted so the move below can succeed, since File.Move fails if the target
                    // exists.
                    if (File.Exists(fileInfo.LocalPath))
                    {
                        var fileHash = HashUtil.ComputeEntireFileHash(fileInfo.LocalPath);
                        if (!string.IsNullOrEmpty(md5HashBase64) && fileHash.Equals(md5HashBase64))
                        {
                            Logger.Info("Hashes are equals! Deleting temp file - {0}", tempFile);
                            File.Delete(tempFile);
                        }
                        else
                        {
                            // On a path other than a DorviVio path the existing file is left
                            // alone, because the copy below overwrites it.
                            if (fileInfo.IsDorviVioPath)
                            {
                                Logger.Info("Hashes not equals, deleting file - ", fileInfo.LocalPath);
                                WinApiProvider.DeleteFile(fileInfo.LocalPath);
                            }
                        }
                    }

                    // The temp file is gone only when the hashes matched. Its attributes are reset
                    // first so the final file is not hidden. A DorviVio path is renamed in place;
                    // any other path gets an overwriting copy followed by deletion of the temp
                    // file.
                    if (File.Exists(tempFile))
                    {
                        Logger.Info("Set attributes as normal - {0}", tempFile);
                        File.SetAttributes(tempFile, FileAttributes.Normal);

                        if (fileInfo.IsDorviVioPath)
                        {
                            Logger.Info("Renaming: {0} to {1}", tempFile, fileInfo.LocalPath);
                            File.Move(tempFile, fileInfo.LocalPath);
                        }
                        else
                        {
                            Logger.Info("Copying: {0} to {1}", tempFile, fileInfo.LocalPath);
                            File.Copy(tempFile, fileInfo.LocalPath, true);

                            Logger.Info("Deleting temp file - {0}", tempFile);
                            File.Delete(tempFile);
                        }

                        // Tells the Windows shell that the folder changed. With SHCNF_PATHW the
                        // path is passed as a string, and the appended nulls terminate it.
                        ChangeNotify.SHChangeNotify(ChangeNotify.HChangeNotifyEventID.SHCNE_UPDATEDIR, ChangeNotify.HChangeNotifyFlags.SHCNF_PATHW, Path.GetDirectoryName(fileInfo.LocalPath) + "\0\0", IntPtr.Zero);
                    }

                    // Only DorviVio paths get the server's modification time. A failure here is
                    // logged, not thrown, because the file is already in place.
                    if (fileInfo.IsDorviVioPath)
                    {
                        var lastModTime = fileInfo.LastModified.ToLocalTime();
                        Logger.Info("Set Time: LastModTime - {1}, filePath - {0}", fileInfo.LocalPath, lastModTime);

                        try
                        {
                            File.SetLastWriteTime(fileInfo.LocalPath, lastModTime);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, $"Error set lastModTime for - {fileInfo.ServerPath}");
                        }
                    }

                    // Read only for the log line that follows.
                    var localFile = new FileInfo(fileInfo.LocalPath);
                    Logger.Info("Real Time: LastModeTime - {1}, LocalSize - {2}, filePath - {0}", fileInfo.LocalPath, localFile.LastWriteTime, localFile.Length);
                }
            }
        }

        /// <summary>
        /// Builds the request URL and decides on SSO and gzip. isAd needs V12, the user's AD
        /// setting and an SSO handler. The cast is evaluated only when the first two conditions
        /// hold. zip is set when the extension, including its dot, exactly equals an entry in
        /// ZipExtensions.
        /// </summary>
        protected virtual void BuildDownloadUrl(FileDownloadInfo fileInfo, out string destUrl, out bool isAd, out bool zip)
        {
            var config = Configuration.Instance;
            isAd = _soapManager.IsV12 && config.UserSettings.IsUsingAD && ((DorviVioSoapHandler)ShareSoapHandler.Instance).IsSso;
            zip = false;

            string fileExt = Path.GetExtension(fileInfo.LocalPath);
            if (Configuration.Instance.ZipExtensions.Exists(f => f.Equals(fileExt)))
            {
                zip = true;
            }

            string serviceUrl = config.UserSettings.Url;
            if (!serviceUrl.EndsWith("/"))
                serviceUrl += "/";

            var urlParams = GetUrlParams(fileInfo);

            // Each pair becomes key=value joined by "&", and a null value becomes an empty string.
            // The query always starts with "?", which ExecuteWebRequest relies on when it appends
            // the token.
            destUrl = serviceUrl + RemoteHandlerName + "?" + string.Join("&", urlParams.ToList().ConvertAll(kv => kv.Key + "=" + kv.Value?.ToString()));
            Logger.Debug("destUrl - {0}", destUrl);
        }

        /// <summary>
        /// Query parameters for the download URL, in dictionary order.
        /// </summary>
        protected abstract Dictionary<string, object> GetUrlParams(FileDownloadInfo fileInfo);

        /// <summary>
        /// Splits the file into contiguous ranges, and the last part absorbs the remainder.
        /// Example: 10,000,000 bytes in 3 parts gives avgLen 3,333,333 and lastLen 3,333,334, with
        /// starts 0, 3,333,333 and 6,666,666. Part indexes are 1-based, and each part gets its
        /// saved position as CurrentLength.
        /// </summary>
        private List<DownloadFilePart> SetFileParts(string destUrl, int partsCount, long fileSize, long[] partsCurLength)
        {
            var filePartList = new List<DownloadFilePart>();
            long avgLen = fileSize / partsCount;
            long lastLen = avgLen + fileSize % partsCount;
            for (int i = 0; i < partsCount - 1; i++)
            {
                filePartList.Add(new DownloadFilePart(destUrl, i * avgLen, avgLen, partsCurLength[i], i + 1));
            }
            filePartList.Add(new DownloadFilePart(destUrl, (partsCount - 1) * avgLen, lastLen, partsCurLength[filePartList.Count], filePartList.Count + 1));


            return filePartList;
        }

        /// <summary>
        /// Fetches one range and writes it into the temp file at its offset. It records progress in
        /// the shared array and, for a single part, feeds the MD5 hasher. IsSuccess is set only on
        /// the paths that reach an assignment.
        /// </summary>
        protected void DownloadFilePart(bool isZip, bool isAd, FileDownloadInfo fileInfo, string tempFile, DownloadFilePart filePartInfo, List<DownloadFilePart> filePartList, long size, MD5 md5hasher)
        {

            Logger.SetCurrentThreadName("DownloadFilePart");
            Logger.Info($"Part - {filePartInfo.Index}/{filePartList.Count} | Size - {size} | SSO - {isAd} | Zip - {isZip} | File - {Item.LocalPath}");
            if (cancellationTokenSource.Token.IsCancellationRequested)
                return;

            // A part with no length, or one whose saved position already reaches its end, counts
            // as done with no request. Example: start 3,333,333, length 3,333,333 and saved
            // position 6,666,666 gives 6,666,666 >= 6,666,666.
            if (filePartInfo.Length == 0 || filePartInfo.CurrentLength >= filePartInfo.Start + filePartInfo.Length)
            {
                filePartInfo.IsSuccess = true;
                return;
            }

            ExecuteWebRequest(fileInfo, filePartInfo.Url, isAd, req =>
            {
                if (isZip)
                {
                    req.Headers.Add(HttpRequestHeader.AcceptEncoding, "gzip");
                }
                req.Timeout = 300000; //300 secs
                req.ReadWriteTimeout = 300000;

                // Moves the range to the saved position. Example: start 3,333,333, length
                // 3,333,333 and saved position 4,000,000 gives start 4,000,000 and length
                // 2,666,666. If the request is retried after a token renewal, this runs again, but
                // Start already equals CurrentLength, so the length does not change.
                if (filePartInfo.CurrentLength > 0)
                {
                    filePartInfo.Length = filePartInfo.Length - (filePartInfo.CurrentLength - filePartInfo.Start);
                    filePartInfo.Start = filePartInfo.CurrentLength;
                }

                // The last part asks for an open-ended range running to the end of the file; the
                // other parts ask for an exact inclusive end.
                if (filePartInfo.Index == filePartList.Count)
                {
                    req.AddRange(filePartInfo.Start);
                }
                else
                {
                    req.AddRange(filePartInfo.Start, filePartInfo.Start + filePartInfo.Length - 1);
                }

                Logger.Info("Executing Web Request: download thread " + filePartInfo.Index);
            }, resp =>
            {
                // Any Content-Encoding header is treated as gzip. ContentLength then counts
                // compressed bytes, so the part's remaining length is used as the expected count
                // instead.
                var isZipped = resp.Headers.Get("Content-Encoding") != null;
                using (var resStream = resp.GetResponseStream())
                {
                    long contentLength = resp.ContentLength;
                    Stream fileStreamOut = resStream;
                    if (isZipped)
                    {
                        Logger.Info($"Response zipped - {isZipped}");
                        fileStreamOut = new GZipStream(fileStreamOut, CompressionMode.Decompress);
                        contentLength = filePartInfo.Length;
                    }
                    long totalProcessed = 0;

                    // Each part opens its own stream with shared read/write access, so parts can
                    // write disjoint regions of the same temp file at the same time.
                    using (var outStream = new FileStream(tempFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        try
                        {
                            byte[] buffer = new byte[UP_DOWN_LOAD_BUFFER_SIZE];
                            int readlength;
                            if (filePartInfo.Start > 0)
                            {
                                outStream.Seek(filePartInfo.Start, SeekOrigin.Begin);
                            }
                            do
                            {
                                if (cancellationTokenSource.Token.IsCancellationRequested)
                                {
                                    Logger.Warn($"Cancelled, part - {filePartInfo.Index}, start - {filePartInfo.Start}, length - {filePartInfo.Length}!");
                                    break;
                                }
                                // Each buffer is flushed right after it is written, so the
                                // position stored for the timer matches what has been handed to
                                // the file.
                                readlength = fileStreamOut.Read(buffer, 0, UP_DOWN_LOAD_BUFFER_SIZE);
                                outStream.Write(buffer, 0, readlength);
                                outStream.Flush();
                                totalProcessed += readlength;

                                // While the running total is below the expected length and the
                                // read returned data, bytes go through TransformBlock; otherwise
                                // the read goes to TransformFinalBlock.
                                if (md5hasher != null)
                                {
                                    if (totalProcessed < contentLength && readlength > 0)
                                    {
                                        md5hasher.TransformBlock(buffer, 0, readlength, buffer, 0);
                                    }
                                    else
                                    {
                                        md5hasher.TransformFinalBlock(buffer, 0, readlength);
                                    }
                                }

                                // Stores the absolute stream position, not a count of bytes, in
                                // slot Index - 1. CalcProgress subtracts each part's Start, and a
                                // later run reuses this value as CurrentLength.
                                DownloadPartsProgress[filePartInfo.Index - 1] = outStream.Position;
                                var pP = CalcProgress(filePartList, DownloadPartsProgress, size);
                                // Clamped so overlapping or resumed counts never push the
                                // displayed percentage past 100.
                                if (pP > 100)
                                    pP = 100;
                                if (pP != Item.ProgressPercent)
                                {
                                    Item.ProgressPercent = pP;
                                    Logger.Debug("Current progress: {0}", Item.ProgressPercent);
                                }

                            } while (readlength > 0);
                        }
                        finally
                        {
                            try
                            {
                                outStream.Close();
                            }
                            catch
                            {

                            }
                        }
                    }

                    Logger.Info($"Total processed: {totalProcessed} | Part - {filePartInfo.Index}/{filePartList.Count} | File - {Item.LocalPath}");
                    // A part succeeds only if it was not cancelled and read exactly the expected
                    // number of bytes; a missing ContentLength of -1 therefore never matches.
                    filePartInfo.IsSuccess = !cancellationTokenSource.Token.IsCancellationRequested && (totalProcessed == contentLength);
                }
            });
        }

        /// <summary>
        /// Sums each started part's bytes beyond its Start and divides by the total size using
        /// integer division. Example: 10,000,000 bytes with positions 1,000,000, 4,333,333 and
        /// 6,666,666 gives 1,000,000 + 1,000,000 + 0 = 2,000,000, which is 20 percent. Slots still
        /// at zero are skipped.
        /// </summary>
        private int CalcProgress(List<DownloadFilePart> filePartList, long[] DownloadProgressArr, long size)
        {
            long sumDownloadedSize = 0;
            for (int i = 0; i < filePartList.Count; i++)
            {
                if (DownloadProgressArr[i] > 0)
                {
                    sumDownloadedSize += (DownloadProgressArr[i] - filePartList[i].Start);
                }
            }
            return (int)((sumDownloadedSize * 100) / size);
        }
        /// <summary>
        /// Timer callback running on a thread-pool thread. The lock keeps overlapping ticks from
        /// updating the record at the same time. A concurrency conflict is ignored until the next
        /// tick, and an ArgumentNullException is logged together with the record's details.
        /// </summary>
        private void SaveMemoryToDB(object state)
        {
            lock (this)
            try
            {
                if (dlFile != null)
                {
                    var dbFile = dFiles.FindOneFileInProgressByName(dlFile.Name);
                    if (dbFile != null)
                        dFiles.UpdateFileInProgress(dbFile as FilesInProgress, f => ((ESFiles)f).OldName = string.Join(SEPARATOR, DownloadPartsProgress));
                }
            }
            catch (DbUpdateConcurrencyException){
                
            }
            catch (ArgumentNullException ex)
            {
                Logger.LogW(
                    "!!!!! UpdateFileInProgress WARNING - <ArgumentNullException>: {0}", ex.Message);
                Logger.LogW(
                    "!!!!! DownloadTask.SaveMemoryToDb WARNING - File info: {0}, ServerSize: {1}, Local Size: {2}, DownloadPartsProgress: {3}, ServerLMT: {4}, LocalLMT: {5}",
                    dlFile.Name, dlFile.ServerSize, dlFile.LocalSize, string.Join(SEPARATOR, DownloadPartsProgress),
                    dlFile.ServerLMT.DateTimeFromUnixTimestamp(),
                    dlFile.LocalLMT);
            }
        }

        /// <summary>
        /// Sends a GET with no range and keeps only the ContentLength header; the response is
        /// disposed without reading the body. The result is -1 when the server sends no length.
        /// </summary>
        protected virtual long GetServerFileSize(FileDownloadInfo fileInfo, string destUrl, bool zip, bool isAd)
        {
            long fileSize = 0;
            ExecuteWebRequest(fileInfo, destUrl, isAd, null, resp =>
            {
                Logger.Debug("ContentLength - {0}", resp.ContentLength);
                fileSize = resp.ContentLength;
            });
            return fileSize;
        }
        /// <summary>
        /// Opens one ranged request and passes the open response stream to streamingHandler. The
        /// stream is valid only during that call. Errors are logged and not rethrown. A range with
        /// only To given requests the last To bytes.
        /// </summary>
        public void StartStreaming(int conIndex, RangeItemHeaderValue rangeItem, StreamingHandler streamingHandler)
        {
            FileDownloadInfo fileInfo = null;
            try
            {
                fileInfo = GetDownloadInfo();
                Logger.Info("{0}: --- fileUrl - " + fileInfo.ServerPath + ", filePath - " + fileInfo.LocalPath);

                BuildDownloadUrl(fileInfo, out string destUrl, out var isAd, out bool zip);
                ExecuteWebRequest(fileInfo, destUrl, isAd, req =>
                {
                    Logger.Debug("{0}: --- Range: from - {1}, to - {2}, header - '{3}'", conIndex,
                    rangeItem?.From, rangeItem?.To, rangeItem?.ToString() ?? "<null>");
                    if (rangeItem != null)
                    {
                        // With neither bound there is no Range header, so the whole file is
                        // requested.
                        if (rangeItem.From == null && rangeItem.To == null)
                        {
                            //Default
                        }
                        else if (rangeItem.To == null)
                        {
                            // Only From given: requests bytes from From to the end of the file.
                            req.AddRange(rangeItem.From.Value);
                        }
                        else if (rangeItem.From == null)
                        {
                            // A negative value makes HttpWebRequest send a suffix range,
                            // "bytes=-To".
                            req.AddRange(-rangeItem.To.Value);
                        }
                        else
                        {
                            req.AddRange(rangeItem.From.GetValueOrDefault(), rangeItem.To.Value);
                        }
                    }
                }, resp =>
                {
                    using (var resStream = resp.GetResponseStream())
                    {
                        string contentRangeStr = null;
                        var contentLength = resp.ContentLength;

                        if (rangeItem != null)
                        {
                            // Content-Range is read only when a range was requested; otherwise the
                            // handler receives null.
                            contentRangeStr = resp.Headers[HttpResponseHeader.ContentRange];
                        }

                        Logger.Debug("{0}: --- ContentLength - {1}, ContentRange - {2}", conIndex,
                            contentLength, contentRangeStr ?? "<null>");

                        streamingHandler(resStream, contentLength, contentRangeStr);
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "filePath - {0}", fileInfo?.LocalPath);
            }
        }

        /// <summary>
        /// Sends one GET with credentials and lets callers change the request before sending and
        /// read the response. The response is disposed after processResponse returns, so the
        /// handler must finish with the stream inside that call. Token and auth data are fetched
        /// once before the loop.
        /// </summary>
        private void ExecuteWebRequest(FileDownloadInfo fileInfo, string destUrl, bool isAd, Action<HttpWebRequest> beforeExecute, Action<HttpWebResponse> processResponse)
        {
            HttpWebRequest request = null;

            var token = GetToken(fileInfo, false);

            var authData = GetAuthData(fileInfo, false);

           // At most two attempts; the second happens only after a token renewal.
           for (int tries = 0; tries < 2; tries++)
            {
                try
                {
                    string requestUrl = destUrl;
                    // On V12 without auth data, the token travels as a query parameter; the "&"
                    // works because the URL built by BuildDownloadUrl already contains "?".
                    if (_soapManager.IsV12 && authData == null)
                    {
                        requestUrl += $"&token={token}";
                    }

                    request = (HttpWebRequest)WebRequest.Create(new Uri(requestUrl));
                    request.UserAgent = DorviVio.Windows.Common.Constants.UserAgent;
                    request.Proxy = SoapManager.Instance.GetProxy(request.Proxy);
                    // V12 uses the auth data's own way of adding credentials; otherwise the token
                    // is sent as a Bearer header.
                    if (_soapManager.IsV12)
                    {
                        authData?.AddToWebRequest(request);
                    }
                    else
                    {
                        request.Headers.Add(HttpRequestHeader.Authorization, "Bearer " + token);
                    }

                    request.Method = "GET";
                    // With SSO, the current Windows credentials are sent, and PreAuthenticate
                    // reuses them on later requests.
                    if (isAd)
                    {
                        request.UseDefaultCredentials = true;
                        request.PreAuthenticate = true;
                    }

                    if (beforeExecute != null)
                    {
                        beforeExecute(request);
                    }

                    Logger.Info("Executing Web Request...");
                    using (var resp = (HttpWebResponse)request.GetResponse())
                    {
                        Logger.Info("Processing Web Response...");
                        if (processResponse != null)
                        {
                            processResponse(resp);
                        }

                        Logger.Info("Closing response.");
                        // Leaving the loop after a response is the only way to finish without an
                        // exception.
                        break;
                    }
                }
                catch (WebException webEx)
                {
                    Logger.Info("Aborting request.");
                    // request is still null if creation itself failed, so Abort is wrapped.
                    try
                    {
                        request.Abort();
                    }
                    catch
                    {

                    }

                    try
                    {
                        // ProcessWebException either throws InvalidTokenException or returns a
                        // result. The DownloadRequestProcessException built from that result is
                        // not caught by the handler below and leaves this method.
                        var webResult = ProcessWebException(webEx);

                        throw new DownloadRequestProcessException(webResult.ErrorMessage, webResult, webEx);
                    }
                    catch (InvalidTokenException)
                    {
                        // On the first attempt the token is refreshed and the auth data is read
                        // again before retrying. An empty token ends the retry. A second token
                        // error is rethrown.
                        if (tries == 0)
                        {
                            this.LogW(" +++++ Got 401 from DownloadStorageFile, need to renew Token!");
                            token = GetToken(fileInfo, true);
                            authData = GetAuthData(fileInfo, false);
                            if (!string.IsNullOrEmpty(token))
                                continue;
                            throw new DownloadRequestProcessException("Invalid token!", null, webEx);
                        }
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // Any other error, including one thrown by the beforeExecute or
                    // processResponse callbacks, aborts the request and is rethrown.
                    Logger.Info("Aborting request.");
                    try
                    {
                        request.Abort();
                    }
                    catch
                    {

                    }

                    Logger.LogE(" +++++ {0}", ex, $"Unexpected download error - {ex.GetType().Name}: {ex.Message}!");
                    throw;
                }
            }           
        }

        /// <summary>
        /// Called with refreshToken false before the first attempt and with true after an
        /// invalid-token response.
        /// </summary>
        protected abstract string GetToken(FileDownloadInfo fileInfo, bool refreshToken);

        protected abstract SoapClientAuthData GetAuthData(FileDownloadInfo fileInfo, bool refreshToken);

        /// <summary>
        /// Turns a failed response into a DownloadFileResult. 503, 401 or a status text containing
        /// "invalid token" throw InvalidTokenException. 500 or 400 with a parsed body, and 404,
        /// remove the in-progress record, so the next run starts from zero. Every other case,
        /// including a missing response, uses the exception's message.
        /// </summary>
        private DownloadFileResult ProcessWebException(WebException webEx)
        {
            DownloadFileResult result = null;
            string errorMessage = null;
            bool isProcessed = false;

            if (webEx.Response is HttpWebResponse errResp)
            {                
                var statusCode = errResp.StatusCode;
                // Keeps only the text before the first ";" of the status description, or an empty
                // string when there is none.
                var statusDescription = string.IsNullOrEmpty(errResp.StatusDescription) ? "" : errResp.StatusDescription.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)[0];

                Logger.Warn("Error download file, code - {0}, message - {1}", statusCode, statusDescription);

                result = HTTPResult.Read<DownloadFileResult>(errResp);
                try
                {
                    errResp.Close();
                }
                catch
                {

                }

                errorMessage = $"Error download file, code - {statusCode}, message - {statusDescription}";
                this.LogW(errorMessage);

                if (statusCode == HttpStatusCode.ServiceUnavailable || statusCode == HttpStatusCode.Unauthorized || statusDescription.ToLower().Contains("invalid token"))
                {
                    throw new InvalidTokenException("Invalid token!");
                }
                else if (statusCode == HttpStatusCode.InternalServerError || statusCode == HttpStatusCode.BadRequest)
                {
                    if (result != null)
                    {
                        // The message comes from the server body, or "Unknown error." when the
                        // body has none, followed by the result code in parentheses. Example: an
                        // empty message with code 7 gives "Unknown error. (7)".
                        Logger.Warn(errorMessage = $"{(!string.IsNullOrEmpty(result.ErrorMessage) ? result.ErrorMessage : "Unknown error.")} ({result.ResultCode})");
						if (Item.StorageItem != null)
						{
							dFiles.RemoveFileInProgress(Item.StorageItem.RelativePath);
						}

						isProcessed = true;
                    }
                }
                else if (statusCode == HttpStatusCode.NotFound)
                {
                    errorMessage = "File not found on server, stop processing it!";
                    this.LogW(errorMessage);

                    if (Item.StorageItem != null)
                    {
                        dFiles.RemoveFileInProgress(Item.StorageItem.RelativePath);
                    }

                    isProcessed = true;
                }
            }

            if (!isProcessed)
            {
            	errorMessage = webEx.Message;
				Logger.LogE(" +++++ Unexpected download error!", webEx);
			}

            // When no result could be read from the body, ResultCode -1 marks a locally built
            // result; either way the computed message replaces the result's message.
            if (result == null)
            {
                result = new DownloadFileResult() { ErrorMessage = errorMessage, ResultCode = -1 };
            }
            else
            {
                result.ErrorMessage = errorMessage;
            }

            return result;
        }
    }
}
