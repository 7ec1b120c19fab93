/*
 * Stores the binary preferences in Google Cloud through a GoogleCloudController, authenticating
 * before every action. Init, Save and LoadData each subscribe their own pair of login handlers
 * before calling Authenticate. Whichever handler fires removes both, so each pair runs once. Save
 * and LoadData then attach upload or download result handlers that are removed the same way, and
 * outcomes surface through the six public events. m_memStream is the serialized buffer shared by
 * saving and loading.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Serialized the save data and sends it to Google Cloud.
/// </summary>
public class PlayerPrefsGoogleCloudImpl : PlayerPrefsBinaryImpl
{
   /// <summary>
   /// One controller serves every operation; handlers are attached to and detached from its events
   /// per call.
   /// </summary>
   private readonly GoogleCloudController m_controller = new GoogleCloudController();
   private readonly MemoryStream m_memStream = new MemoryStream();

   public event Action EventInited;
   public event Action EventInitFailed;
   public event Action EventDataSaved;
   public event Action EventDataSaveFailed;
   public event Action EventDataLoaded;
   public event Action EventDataLoadFailed;

   public void Init()
   {
      m_controller.EventLogined += OnInitLogined;
      m_controller.EventLoginFailed += OnInitLoginFailed;
      m_controller.Authenticate();
   }

   public override void Save()
   {  
      // Serializing before authentication means the upload holds the values as they were when Save
      // was called. Seek plus SetLength(0) empties the buffer so no bytes from an earlier, longer
      // save remain.
      m_memStream.Seek(0, SeekOrigin.Begin);
      m_memStream.SetLength(0);
      WriteData(m_memStream);

      m_controller.EventLogined += OnSaveLogined;
      m_controller.EventLoginFailed += OnSaveLoginFailed;
      m_controller.Authenticate();
   }

   public void LoadData()
   {
      m_controller.EventLogined += OnLoadLogined;
      m_controller.EventLoginFailed += OnLoadLoginFailed;
      m_controller.Authenticate();
   }

   private void OnInitLogined()
   {
      m_controller.EventLoginFailed -= OnInitLoginFailed;
      m_controller.EventLogined -= OnInitLogined;
      
      EventInited.SafeInvoke();
   }

   private void OnInitLoginFailed()
   {
      m_controller.EventLoginFailed -= OnInitLoginFailed;
      m_controller.EventLogined -= OnInitLogined;
      
      EventInitFailed.SafeInvoke();
   }

   private void OnSaveLogined()
   {
      m_controller.EventLoginFailed -= OnSaveLoginFailed;
      m_controller.EventLogined -= OnSaveLogined;
      
      m_controller.EventDataSaved += OnDataSaved;
      m_controller.EventDataSaveFailed += OnDataSaveFailed;

      // ToArray copies the whole buffer regardless of the current position.
      byte[] savedGameData = m_memStream.ToArray();
      m_controller.SaveProgress(savedGameData);
   }

   private void OnSaveLoginFailed()
   {
      m_controller.EventLoginFailed -= OnSaveLoginFailed;
      m_controller.EventLogined -= OnSaveLogined;
      
      EventDataSaveFailed.SafeInvoke();
   }

   private void OnLoadLogined()
   {
      m_controller.EventLoginFailed -= OnLoadLoginFailed;
      m_controller.EventLogined -= OnLoadLogined;
      
      m_controller.EventDataLoaded += OnDataLoaded;
      m_controller.EventDataLoadNotFound += OnDataLoadNotFound;
      m_controller.EventDataLoadFailed += OnDataLoadFailed;
      
      m_controller.LoadFromCloud();
   }

   private void OnLoadLoginFailed()
   {
      m_controller.EventLoginFailed -= OnLoadLoginFailed;
      m_controller.EventLogined -= OnLoadLogined;
      
      EventDataLoadFailed.SafeInvoke();
   }

   private void OnDataSaved()
   {
      m_controller.EventDataSaveFailed -= OnDataSaveFailed;
      m_controller.EventDataSaved -= OnDataSaved;
      
      EventDataSaved.SafeInvoke();
   }

   private void OnDataSaveFailed()
   {
      m_controller.EventDataSaveFailed -= OnDataSaveFailed;
      m_controller.EventDataSaved -= OnDataSaved;
      
      EventDataSaveFailed.SafeInvoke();
   }

   private void OnDataLoaded(byte[] data)
   {
      m_controller.EventDataLoadFailed -= OnDataLoadFailed;
      m_controller.EventDataLoadNotFound -= OnDataLoadNotFound;
      m_controller.EventDataLoaded -= OnDataLoaded;

      // The buffer length is not reset here, but ReadData stops after the strings section, so
      // older bytes past data are not read.
      m_memStream.Seek(0, SeekOrigin.Begin);
      m_memStream.Write(data, 0, data.Length);
      m_memStream.Seek(0, SeekOrigin.Begin);
      ReadData(m_memStream); 
      
      EventDataLoaded.SafeInvoke();
   }

   /// <summary>
   /// A missing cloud save is reported the same way as a failed load.
   /// </summary>
   private void OnDataLoadNotFound()
   {
      m_controller.EventDataLoadFailed -= OnDataLoadFailed;
      m_controller.EventDataLoadNotFound -= OnDataLoadNotFound;
      m_controller.EventDataLoaded -= OnDataLoaded;
      
      EventDataLoadFailed.SafeInvoke();
   }

   private void OnDataLoadFailed()
   {
      m_controller.EventDataLoadFailed -= OnDataLoadFailed;
      m_controller.EventDataLoadNotFound -= OnDataLoadNotFound;
      m_controller.EventDataLoaded -= OnDataLoaded;
      
      EventDataLoadFailed.SafeInvoke();
   }
}
