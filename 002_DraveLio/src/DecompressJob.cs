/*
 * Queue job that unpacks one downloaded bundle archive into the bundle folder and verifies the
 * result. DoWork calls ProceessUnzipBundle, which passes a failed download code through or unzips
 * via lzip. For bundle names without .zip it then checks the extracted file's CRC32 against the
 * BundleTableData entry. A match marks the entry cached and deletes the archive; a mismatch
 * deletes the extracted file. Results land in errorCode, which stays 0 on success, and OnFinished
 * sets jobDone.
 */
using System;
using System.IO;
using TordeVia;
using B83.JobQueue;

public class DecompressJob : JobItem
{
    private const string extensionZip = ".zip";
    private const int ERROR_DISK_FULL = 9035;
    private const int ERROR_DECOMPRESS_FAILED = 9033;

    private BundleTableData checksum;
    private BundleManager.DownloadBundleRequest downloadedBundle;
    /// <summary>
    /// Static and rewritten by every constructor, so GetBundlePath and UnzipBundle need a job to
    /// have been constructed first.
    /// </summary>
    public static string dataPath;
    public int errorCode = 0;
    public bool jobDone = false;

    public DecompressJob(BundleTableData _checksum, BundleManager.DownloadBundleRequest _download)
    {
        checksum = _checksum;
        downloadedBundle = _download;
        dataPath = MainSystem.GetDataPath();
        jobDone = false;
    }

    public static string GetBundlePath(string _bundleFileName, bool zipExtension = false)
    {
        string fullPath = dataPath + "/bundle/" + _bundleFileName;

        if (zipExtension)
            fullPath += extensionZip;

        return fullPath;
    }

    public static int UnzipBundle(string bundlePath)
    {
        int[] reason = new int[1];
        int[] info = new int[1];

        string filePath = GetBundlePath(bundlePath);

        if (!Path.GetExtension(bundlePath).Equals(".zip", StringComparison.OrdinalIgnoreCase))
            filePath += ".zip";

        // Any result other than 1 is shifted by 400000, so 2 becomes 400002.
        int result = lzip.decompress_File(filePath, GetBundlePath("."), reason, null, info);
        if (result != 1)
            result = 400000 + result;

        return result;
    }

    public int ProceessUnzipBundle()
    {
        int result = 1;

        // While the download is unfinished nothing happens, and the current errorCode, initially
        // 0, is returned.
        if (downloadedBundle.IsDone)
        {
            if (downloadedBundle.Code == 0)
            {
                //bundle decrypt
                try
                {
                    result = UnzipBundle(downloadedBundle.Bundle);
                }
                catch (Exception e)
                {
                    // Only disk-full errors stop here; any other exception is swallowed, leaving
                    // result at 1 and going on to the CRC check.
                    if (e.IsDiskFull())
                    {
                        new FileInfo(BundleManager.GetBundlePath(downloadedBundle.Bundle)).Delete();
                        return errorCode = ERROR_DISK_FULL;
                    }
                }

                // unzip했던 zip 파일 삭제
                if (downloadedBundle.Bundle.Contains(extensionZip) == false)
                {
                    string zipPath = GetBundlePath(downloadedBundle.Bundle);
                    uint calculateCRC = 0;

                    using (var memStream = new MemoryStream())
                    {
                        var fileBytes = File.ReadAllBytes(zipPath);
                        memStream.Write(fileBytes, 0, fileBytes.Length);

                        calculateCRC = CRC32.Calculate(0, memStream.ToArray(), 0, Convert.ToInt32(memStream.Length));
                    }

                    var bundle = checksum.Get(downloadedBundle.Bundle);
                    if (calculateCRC == bundle.crc)
                    {
                        bundle.isCached = true;
                        new FileInfo(GetBundlePath(downloadedBundle.Bundle, true)).Delete();
                    }
                    else
                    {
                        new FileInfo(GetBundlePath(downloadedBundle.Bundle)).Delete();
                        errorCode = ERROR_DECOMPRESS_FAILED;
                    }
                }

                // Checked after the CRC step, so a non-1 unzip result replaces
                // ERROR_DECOMPRESS_FAILED.
                if (result != 1)
                {
                    errorCode = result;
                }
            }
            else
            {
                errorCode = downloadedBundle.Code;
                return errorCode;
            }
        }

        return errorCode;
    }


    protected override void DoWork()
    {
        try
        {
            ProceessUnzipBundle();
        }
        catch (Exception e)
        {
            // Any exception escaping the unzip step is mapped to one of the two job error codes.
            errorCode = e.IsDiskFull() ? ERROR_DISK_FULL : ERROR_DECOMPRESS_FAILED;
        }
    }

    public override void OnFinished()
    {
        jobDone = true;
    }
}
