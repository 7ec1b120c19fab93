/*
 * Keeps all preferences in four in-memory dictionaries, one per value type, and serializes them to
 * and from a stream in a fixed binary layout. Getters return the caller's default for a missing
 * key and setters overwrite. Storage is touched only when a subclass calls WriteData or ReadData.
 * Both methods must agree on the order bools, ints, floats, strings, where each section is an
 * Int32 count followed by key/value pairs.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Base class for implementations that store the playerprefs as binary.
/// </summary>
public abstract class PlayerPrefsBinaryImpl : PlayerPrefsImpl
{
   private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
   private readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();
   private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
   private readonly Dictionary<string, string> m_strings = new Dictionary<string, string>();

   /// <summary>
   /// Clears memory only; subclasses that keep a file or remote copy must remove it themselves.
   /// </summary>
   public override void DeleteAll()
   {
      ClearLists();
   }

   public override bool GetBoolean(string key, bool defaultValue = false)
   {
      bool value;
      bool has = m_bools.TryGetValue(key, out value);
      if (has)
         return value;
      return defaultValue;
   }

   public override void SetBoolean(string key, bool value)
   {
      m_bools[key] = value;
   }

   public override int GetInt32(string key, int defaultValue = 0)
   {
      int value;
      bool has = m_ints.TryGetValue(key, out value);
      if (has)
         return value;
      return defaultValue;
   }

   public override void SetInt32(string key, int value)
   {
      m_ints[key] = value;
   }

   public override float GetFloat(string key, float defaultValue = 0.0f)
   {
      float value;
      bool has = m_floats.TryGetValue(key, out value);
      if (has)
         return value;
      return defaultValue;
   }

   public override void SetFloat(string key, float value)
   {
      m_floats[key] = value;
   }

   public override string GetString(string key, string defaultValue = "")
   {
      string value;
      bool has = m_strings.TryGetValue(key, out value);
      if (has)
         return value;
      return defaultValue;
   }

   public override void SetString(string key, string value)
   {
      m_strings[key] = value;
   }

   protected void ReadData(Stream stream)
   {
      // Clearing first makes a load replace every current value rather than merge with them.
      m_bools.Clear();
      m_ints.Clear();
      m_floats.Clear();
      m_strings.Clear();

      // The reader is not disposed, so the stream stays open and remains owned by the caller.
      BinaryReader br = new BinaryReader(stream);

      int boolsCount = br.ReadInt32();
      for (int i = 0; i < boolsCount; i++)
      {
         string key = br.ReadString();
         bool value = br.ReadBoolean();
         // Add throws ArgumentException if the stream repeats a key within a section.
         m_bools.Add(key, value);
      }

      int intsCount = br.ReadInt32();
      for (int i = 0; i < intsCount; i++)
      {
         string key = br.ReadString();
         int value = br.ReadInt32();
         m_ints.Add(key, value);
      }

      int floatsCount = br.ReadInt32();
      for (int i = 0; i < floatsCount; i++)
      {
         string key = br.ReadString();
         float value = br.ReadSingle();
         m_floats.Add(key, value);
      }

      int stringsCount = br.ReadInt32();
      for (int i = 0; i < stringsCount; i++)
      {
         string key = br.ReadString();
         string value = br.ReadString();
         m_strings.Add(key, value);
      }
   }

   protected void WriteData(Stream stream)
   {
      // Strings get BinaryWriter's length prefix, which ReadString expects; the writer is not
      // disposed, so the caller's stream stays open.
      BinaryWriter bw = new BinaryWriter(stream);

      int boolsCount = m_bools.Count;
      // Example: two bools produce count 2, then key, byte, key, byte.
      bw.Write(boolsCount);
      foreach (KeyValuePair<string, bool> node in m_bools)
      {
         bw.Write(node.Key);
         bw.Write(node.Value);
      }

      int intsCount = m_ints.Count;
      bw.Write(intsCount);
      foreach (KeyValuePair<string, int> node in m_ints)
      {
         bw.Write(node.Key);
         bw.Write(node.Value);
      }

      int floatsCount = m_floats.Count;
      bw.Write(floatsCount);
      foreach (KeyValuePair<string, float> node in m_floats)
      {
         bw.Write(node.Key);
         bw.Write(node.Value);
      }

      int stringsCount = m_strings.Count;
      bw.Write(stringsCount);
      foreach (KeyValuePair<string, string> node in m_strings)
      {
         bw.Write(node.Key);
         bw.Write(node.Value);
      }
   }
   
   protected void ClearLists()
   {
      m_bools.Clear();
      m_ints.Clear();
      m_floats.Clear();
      m_strings.Clear();
   }
}
