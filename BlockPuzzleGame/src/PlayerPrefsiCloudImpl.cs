/*
 * Routes preferences to the iCloudManager singleton, which the constructor creates and caches, and
 * Save calls its Synchronize. Each getter checks IsHasKey first and returns the caller's default
 * when the key is absent. Booleans are stored as the ints 1 and 0. Vector3, date and double values
 * fall back to the base class, which builds them from float and int keys.
 */
using UnityEngine;

public class PlayerPrefsiCloudImpl : PlayerPrefsImpl
{
   private iCloudManager m_manager;

   public PlayerPrefsiCloudImpl()
   {
      SingletonGameObject<iCloudManager>.InitInstance();
      m_manager = SingletonGameObject<iCloudManager>.Instance;
   }

   public override void Save()
   {
      m_manager.Synchronize();
   }

   public override void DeleteAll()
   {
      SingletonGameObject<iCloudManager>.Instance.DeleteAll();
   }

   public override bool GetBoolean(string key, bool defaultValue = false)
   {
      if (!m_manager.IsHasKey(key))
         return defaultValue;
      // Only a stored 1 reads as true; any other int gives false.
      return m_manager.GetInt(key) == 1;
   }

   public override void SetBoolean(string key, bool value)
   {
      m_manager.SetInt(key, value ? 1 : 0);
   }

   public override string GetString(string key, string defaultValue = "")
   {
      if (!m_manager.IsHasKey(key))
         return defaultValue;
      return m_manager.GetString(key);
   }

   public override void SetString(string key, string value)
   {
      m_manager.SetString(key, value);
   }

   public override int GetInt32(string key, int defaultValue = 0)
   {
      if (!m_manager.IsHasKey(key))
         return defaultValue;
      return m_manager.GetInt(key);
   }

   public override void SetInt32(string key, int value)
   {
      m_manager.SetInt(key, value);
   }

   public override float GetFloat(string key, float defaultValue = 0)
   {
      if (!m_manager.IsHasKey(key))
         return defaultValue;
      return m_manager.GetFloat(key);
   }

   public override void SetFloat(string key, float value)
   {
      m_manager.SetFloat(key, value);
   }
}    
