/*
 * Holds one cached avatar: its URL hash, its texture, and an expiry set seven days after creation.
 * It also reads and writes the binary record format that AvatarContainer stores back to back.
 * LoadInfo, then LoadData or SkipData, must be called in that order on the same reader.
 */
using System;
using System.IO;
using UnityEngine;

public class AvatarInfo
{
    public int UrlHash { get; private set; }
    public Texture2D Image { get; private set; }

    public bool IsActual
    {
        get
        {
            // Compared against UTC, matching the UTC time used when the expiry is set.
            return ExpireDate > DateTime.UtcNow;
        }
    }

    private DateTime ExpireDate { get; set; }
    private const int ExpireTime = 7;

    /// <summary>
    /// Leaves every field at its default until LoadFrom, or LoadInfo plus LoadData, fills it.
    /// </summary>
    public AvatarInfo()
    {
        
    }

    public AvatarInfo(int urlHash, Texture2D image)
    {
        UrlHash = urlHash;
        Image = image;
        ExpireDate = DateTime.UtcNow.AddDays(ExpireTime);
    }
    public void LoadFrom(BinaryReader reader)
    {
        // Equivalent to reading the header and then the payload of one record.
        LoadInfo(reader);
        LoadData(reader);
    }

    public void LoadInfo(BinaryReader reader)
    {
        UrlHash = reader.ReadInt32();
    }
    public void LoadData(BinaryReader reader)
    {
        var imageSize = reader.ReadInt32();
        var textureWidth = reader.ReadInt32();
        var textureHeight = reader.ReadInt32();
        var bytes = reader.ReadBytes(imageSize);
        Image = new Texture2D(textureWidth, textureHeight);
        Image.LoadImage(bytes);
        var expireTime = reader.ReadInt64();
        // Restores the value written by DateTime.ToBinary in SaveTo.
        ExpireDate = DateTime.FromBinary(expireTime);
    }
    public void SkipData(BinaryReader reader)
    {
        var imageSize = reader.ReadInt32();
        // Skips width, height, image bytes and the 8-byte expiry. For example, imageSize 5000
        // gives a seek of 8 + 5000 + 8 = 5016 bytes.
        reader.BaseStream.Seek(sizeof(int) * 2 + imageSize + sizeof(long), SeekOrigin.Current);
    }

    public void SaveTo(BinaryWriter writer)
    {
        writer.Write(UrlHash);
        // The width and height are written after the PNG length, matching the read order in
        // LoadData.
        var pngData = Image.EncodeToPNG();
        writer.Write(pngData.Length);
        writer.Write(Image.width);
        writer.Write(Image.height);
        writer.Write(pngData);
        writer.Write(ExpireDate.ToBinary());
    }
}
