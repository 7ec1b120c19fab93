/*
 * Keeps downloaded avatar images in memory keyed by the hash code of their URL, and persists them
 * to one binary file under the app's persistent data path. LoadCache fills the dictionary from
 * that file and drops expired entries. LoadImage and LoadImageCache answer from memory or the file
 * first and otherwise start a download coroutine on the main thread. A finished download adds the
 * image to the dictionary and raises the change flag. SaveCache writes the whole dictionary back
 * only while that flag is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class AvatarContainer
{
    private const string CacheFileName = "Avatars.bin";

    private string FilePath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, CacheFileName);
        }
    }

    /// <summary>
    /// Set when the in-memory set differs from the file: after a download, or when LoadCache drops
    /// an expired entry. Cleared only after a successful SaveCache.
    /// </summary>
    private bool m_isHasChanges;
    /// <summary>
    /// Holds only the most recently started download, so DeInit can cancel that one; earlier
    /// overlapping downloads are no longer referenced here.
    /// </summary>
    private IEnumerator m_coroutine;
    /// <summary>
    /// Key is url.GetHashCode(), not the URL string itself.
    /// </summary>
    private readonly Dictionary<int, AvatarInfo> m_avatars = new Dictionary<int, AvatarInfo>();

    public void DeInit()
    {
        if (m_coroutine != null)
            UnityMainThread.CancelCoroutine(m_coroutine);
    }

    public void LoadCache()
    {
        // Clearing first means a missing file leaves an empty cache rather than stale entries.
        m_avatars.Clear();
        if (!File.Exists(FilePath))
            return;

        using (FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
        using (BinaryReader reader = new BinaryReader(fs))
        {
            // File layout is an int32 entry count followed by that many AvatarInfo records.
            int avatarCount = reader.ReadInt32();
            for (int i = 0; i < avatarCount; i++)
            {
                AvatarInfo avatar = new AvatarInfo();
                // Reads one whole record, so the reader sits at the next record afterwards.
                avatar.LoadFrom(reader);

                if (avatar.IsActual)
                {
                    // Dictionary.Add throws if the file holds two records with the same hash.
                    m_avatars.Add(avatar.UrlHash, avatar);
                }
                else
                {
                    // Expired records are left out, and the flag makes the next SaveCache rewrite
                    // the file without them.
                    m_isHasChanges = true;
                }
            }
        }
    }

    public void SaveCache()
    {
        if (!m_isHasChanges)
            return;

        try
        {
            // FileMode.Create truncates any existing file, so the file always holds exactly the
            // current dictionary.
            using (FileStream fs = new FileStream(FilePath, FileMode.Create, FileAccess.ReadWrite))
            using (BinaryWriter writer = new BinaryWriter(fs))
            {
                writer.Write(m_avatars.Count);
                foreach (var kvp in m_avatars)
                {
                    kvp.Value.SaveTo(writer);
                }
            }
        }
        catch
        {
            // On any failure the partly written file is deleted, so a later LoadCache never reads
            // a truncated record. The flag stays set so a later save retries.
            if (File.Exists(FilePath))
                File.Delete(FilePath);
            throw;
        }
        m_isHasChanges = false;
    }

    public void LoadImage(string url, Action<Texture2D> callback)
    {
        int hash = url.GetHashCode();
        AvatarInfo avatar = null;
        if (m_avatars.TryGetValue(hash, out avatar))
        {
            // Memory hit: the callback runs synchronously and no network request is made.
            callback.SafeInvoke(avatar.Image);
            return;
        }
        m_coroutine = LoadImageFromNetwork(url, callback);
        UnityMainThread.CallCoroutine(m_coroutine);
    }

    public void LoadImageCache(string url, Action<Texture2D> callback)
    {
        if (File.Exists(FilePath))
        {
            int hash = url.GetHashCode();
            // Scans the file record by record without loading images until the hash matches.
            using (FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.ReadWrite))
            using (BinaryReader reader = new BinaryReader(fs))
            {
                int avatarCount = reader.ReadInt32();
                for (int i = 0; i < avatarCount; i++)
                {
                    AvatarInfo avatar = new AvatarInfo();
                    avatar.LoadInfo(reader);
                    if (avatar.UrlHash == hash)
                    {
                        avatar.LoadData(reader);
                        // Appends the found record again at the end of the still-open file stream.
                        AddCache(fs, avatar);
                        callback.SafeInvoke(avatar.Image);
                        return;
                    }
                    // Non-matching records are skipped by seeking past their payload instead of
                    // decoding the PNG.
                    avatar.SkipData(reader);
                }
            }
        }


        // Reached both when no file exists and when the scan found no matching hash.
        m_coroutine = LoadImageFromNetwork(url, callback);
        UnityMainThread.CallCoroutine(m_coroutine);
    }

    public void CancelLoadImage(IEnumerator loading)
    {
        UnityMainThread.CancelCoroutine(loading);
    }

    [System.Diagnostics.DebuggerStepThrough]
    [System.Diagnostics.Conditional("DEBUG_AVATAR_CONTAINER")]
    private void Log(string message)
    {
    }

    private void AddCache(Stream stream, AvatarInfo info)
    {
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            writer.Seek(0, SeekOrigin.End);
            info.SaveTo(writer);
        }
    }

    private IEnumerator LoadImageFromNetwork(string url, Action<Texture2D> callback)
    {
        // The second argument requests a non-readable texture. The code below rebuilds a readable
        // copy from the raw bytes because SaveTo needs EncodeToPNG.
        using (UnityWebRequest webRequest = UnityWebRequestTexture.GetTexture(url, true))
        {
            AsyncOperation async = webRequest.Send();

            yield return async;
            if (webRequest.isNetworkError)
            {
                // On a network error the callback gets null and nothing is cached.
                callback.SafeInvoke(null);
                yield break;
            }

            Texture2D texture = DownloadHandlerTexture.GetContent(webRequest);
            Texture2D readableTexture = new Texture2D(texture.width, texture.height);
            // The downloaded texture is destroyed once its size is taken; only the readable copy
            // is kept.
            UnityEngine.Object.Destroy(texture);
            readableTexture.LoadImage(webRequest.downloadHandler.data);
            int urlHash = url.GetHashCode();
            AvatarInfo info = new AvatarInfo(urlHash, readableTexture);
            // Indexer assignment overwrites an existing entry for the same hash instead of
            // throwing.
            m_avatars[urlHash] = info;
            m_isHasChanges = true;
            m_coroutine = null;

            callback.SafeInvoke(readableTexture);
        }
    }
}
