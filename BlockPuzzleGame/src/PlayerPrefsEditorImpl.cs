/*
 * Persists the binary preferences in one file under Application.persistentDataPath. The
 * constructor loads the file if it exists, Save overwrites it and DeleteAll clears memory and
 * removes the file.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Reads and writes binary files to and from the Application.persistentDataPath.
/// </summary>
public class PlayerPrefsEditorImpl : PlayerPrefsBinaryImpl
{
   private const string FileName = "EditorPlayerPrefs.bin";

   public PlayerPrefsEditorImpl()
   {
      if (File.Exists(FilePath))
      {
         using (FileStream stream = File.OpenRead(FilePath))
         {
            ReadData(stream);
         }
      }
   }
   
   private static string FilePath
   {
      get { return Path.Combine(Application.persistentDataPath, FileName); }
   }

   public override void Save()
   {
      // File.Create truncates an existing file, so each save replaces the whole contents.
      using (FileStream stream = File.Create(FilePath))
      {
         WriteData(stream);
      }
   }

   public static void DeleteEditorData()
   {
      if (File.Exists(FilePath))
         File.Delete(FilePath);
   }
    
   public override void DeleteAll()
   {
      base.DeleteAll();

      DeleteEditorData();
   }
}
