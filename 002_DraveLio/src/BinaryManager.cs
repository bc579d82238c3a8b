/*
 * Loads binary files through a local disk cache, downloading them when the cache can't be used;
 * each load runs as a coroutine on a lazily created host object that survives scene loads. A load
 * reads the cached file and its .meta JSON, accepts the bytes only if their CRC32 matches, and
 * renews the expiry. Otherwise it downloads the file, writes file and meta, and hands the bytes to
 * the caller's BinaryData. Cleanup deletes cached files whose expiry has passed. A shared set of
 * in-flight paths makes concurrent requests for one path wait, then read what the first one wrote.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;

using BestHTTP;


public class BinaryManager : MonoBehaviour
{
    /// <summary>
    /// Stored as JSON beside each cached file; crc is compared with the file's bytes on load and
    /// expireTime drives Cleanup.
    /// </summary>
    [Serializable]
    private struct MetaData
    {
        public uint crc;

        public long expireTime;
    }


    public class BinaryData
    {
        private byte[] byteList = null;


        public void Set(byte[] _byteList)
        {
            byteList = _byteList;
        }

        public Texture2D GetTexture2D()
        {
            if (byteList == null)
                return null;

            // The 2x2 size is a placeholder that LoadImage replaces with the decoded image's size.
            // Returns null until Set has received bytes.
            var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            texture.LoadImage(byteList);
            return texture;
        }
    }


    /// <summary>
    /// Relative paths with a download in progress, shared by banner and regular loads and keyed by
    /// the lowercased path from the public methods.
    /// </summary>
    private HashSet<string> downloadingTable = new HashSet<string>();



    private static BinaryManager instance = null;
    private static BinaryManager GetInstance()
    {
        if (instance == null)
        {
            GameObject gameObject = new GameObject(nameof(BinaryManager));
            GameObject.DontDestroyOnLoad(gameObject);
            instance = gameObject.AddComponent<BinaryManager>();
        }
        return instance;
    }



    public static void Cleanup()
    {
        // A missing raw folder ends cleanup quietly, unparsable meta files are skipped, and failed
        // deletes are ignored.
        string[] metaPathList;
        try
        {
            metaPathList = Directory.GetFiles(MainSystem.GetDataPath() + "/raw",
                "*.meta",
                SearchOption.AllDirectories);
        }
        catch
        {
            return;
        }



        foreach (var metaPath in metaPathList)
        {
            MetaData meta;
            try
            {
                meta = JsonUtility.FromJson<MetaData>(File.ReadAllText(metaPath, Encoding.UTF8));
            }
            catch
            {
                continue;
            }

            if (TimerManager.currServerTime <= meta.expireTime)
                continue;

            try
            {
                File.Delete(metaPath.Substring(0, metaPath.Length - ".meta".Length));
                File.Delete(metaPath);
            }
            catch { }
        }
    }



    private string GetLocalPath(string _relativePath)
    {
        return $"{MainSystem.GetDataPath()}/raw/{_relativePath}";
    }



    private long MakeExpireTime()
    {
        // Adds 14*24*60*60 = 1,209,600 to server time; each successful load or download pushes the
        // expiry out again.
        return TimerManager.currServerTime + (14 * 24 * 60 * 60);
    }



    /// <summary>
    /// Returns -1 when meta or data can't be read or the CRC differs, 1 when the renewed meta can't
    /// be written, and 0 after handing over the bytes. Callers download only on a negative result.
    /// </summary>
    private int LoadFromLocal(BinaryData _binary, string _localPath)
    {
        byte[] binary = null;
        MetaData meta;
        try
        {
            meta = JsonUtility.FromJson<MetaData>(File.ReadAllText($"{_localPath}.meta"));
        }
        catch
        {
            return -1;
        }

        try
        {
            binary = File.ReadAllBytes(_localPath);
        }
        catch
        {
            return -1;
        }

        if (CRC32.Calculate(0, binary, 0, binary.Length) != meta.crc)
            return -1;

        meta.expireTime = MakeExpireTime();
        try
        {
            File.WriteAllText($"{_localPath}.meta", JsonUtility.ToJson(meta), Encoding.UTF8);
        }
        catch
        {
            return 1;
        }
        _binary.Set(binary);

        return 0;
    }


    private IEnumerator DownloadBannerAsync(BinaryData _binary, string _localPath, string _relativePath)
    {
        var cdn = SWFA.Port.PortClient.BannerHost("http://cdn.example/game");

        var request = new HTTPRequest(WWWHelper.CreateUri("{0}/{1}", $"{cdn}/banner/{"dev"}", _relativePath));
        request.IsKeepAlive = false;
        request.UseStreaming = false;
        request.Send();

        // MoveNext keeps the request running one frame at a time. An unfinished or unsuccessful
        // request ends the coroutine with _binary left unset.
        while (request.MoveNext())
            yield return null;
        if (request.State != HTTPRequestStates.Finished)
            yield break;
        var response = request.Response;
        if (!response.IsSuccess)
            yield break;

        var binary = response.Data;
        if (binary != null)
        {
            var meta = new MetaData()
            {
                crc = CRC32.Calculate(0, binary, 0, binary.Length),
                expireTime = this.MakeExpireTime()
            };
            try
            {
                // Data is written before meta. If either write throws, _binary stays unset, and a
                // data file left without its meta is rejected by LoadFromLocal next time.
                DirectoryUtility.CreateDirectory(_localPath);
                File.WriteAllBytes(_localPath, binary);
                File.WriteAllText($"{_localPath}.meta", JsonUtility.ToJson(meta), Encoding.UTF8);
            }
            catch
            {
                yield break;
            }
            _binary.Set(binary);
        }
    }


    private IEnumerator DownloadAsync(BinaryData _binary, string _localPath, string _relativePathHash)
    {
        var cdn = BundleManager.Host;
        // The server file name is a hash of the relative path with a .byte extension, under the
        // bundle target's raw folder.
        var request = new HTTPRequest(WWWHelper.CreateUri("{0}/raw/{1}.byte", $"{cdn}/{GameBridge.GetBundleTarget()}", _relativePathHash));
        request.IsKeepAlive = false;
        request.UseStreaming = false;
        request.Send();

        while (request.MoveNext())
            yield return null;
        if (request.State != HTTPRequestStates.Finished)
            yield break;
        var response = request.Response;
        if (!response.IsSuccess)
            yield break;

        var binary = response.Data;
        if (binary != null)
        {
            var meta = new MetaData()
            {
                crc = CRC32.Calculate(0, binary, 0, binary.Length),
                expireTime = MakeExpireTime()
            };
            try
            {
                DirectoryUtility.CreateDirectory(_localPath);
                File.WriteAllBytes(_localPath, binary);
                File.WriteAllText($"{_localPath}.meta", JsonUtility.ToJson(meta), Encoding.UTF8);
            }
            catch
            {
                yield break;
            }
            _binary.Set(binary);
        }
    }

    private IEnumerator LoadOrDownloadBannerAsync(BinaryData _binary, string _relativePath)
    {
        // Waiting for another coroutine's download of the same path means the finished file is
        // then read from disk instead of fetched again.
        while (downloadingTable.Contains(_relativePath))
            yield return null;

        var localPath = GetLocalPath($"assets/_bundle/gameresource/banner/{_relativePath}");
        if (LoadFromLocal(_binary, localPath) < 0)
        {   
            downloadingTable.Add(_relativePath);

            yield return StartCoroutine(DownloadBannerAsync(_binary, localPath, _relativePath));

            downloadingTable.Remove(_relativePath);
        }
    }


    private IEnumerator LoadOrDownloadAsync(BinaryData _binary, string _relativePath)
    {
        while (downloadingTable.Contains(_relativePath))
            yield return null;

        var localPath = GetLocalPath(_relativePath);
        if (LoadFromLocal(_binary, localPath) < 0)
        {
            var relativePathHash = Util.GetHashString(Encoding.UTF8.GetBytes(_relativePath));

            downloadingTable.Add(_relativePath);

            yield return StartCoroutine(DownloadAsync(_binary, localPath, relativePathHash));

            downloadingTable.Remove(_relativePath);
        }
    }


    public static Coroutine LoadBannerAsync(BinaryData _binary, string _relativePath)
    {
        var instance = GetInstance();
        // Lowercasing makes both the cache path and the in-flight key case-insensitive.
        return instance.StartCoroutine(instance.LoadOrDownloadBannerAsync(_binary, _relativePath.ToLower()));
    }


    public static Coroutine LoadAsync(BinaryData _binary, string _relativePath)
    {
        var instance = GetInstance();
        return instance.StartCoroutine(instance.LoadOrDownloadAsync(_binary, _relativePath.ToLower()));
    }
}
