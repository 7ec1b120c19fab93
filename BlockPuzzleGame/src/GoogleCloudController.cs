using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Wraps Play Games saved-game calls; results arrive only through the events, never as return
/// values.
/// </summary>
public class GoogleCloudController
{
	#region Properties
	[System.Diagnostics.Conditional("DEBUG_GOOGLE_CLOUD_CONTROLLER")]
	private void Log(string msg)
	{
	}

	public static bool Authenticated
	{
		get { return Social.Active.localUser.authenticated; }
	}

	public bool Authenticating
	{
		get { return m_isAuthing; }
	}
	#endregion

	#region Fields
	private const string CloudSaveName = "cloudsave";

	public event Action EventLogined;
	public event Action EventLoginFailed;
	public event Action EventDataSaved;
	public event Action EventDataSaveFailed;
	public event Action<byte[]> EventDataLoaded;
	public event Action EventDataLoadNotFound;
	public event Action EventDataLoadFailed;

	private bool m_isAuthing = false;
	private byte[] m_saveData = null;

	#endregion


	#region Public methods
	/// <summary>
	/// Raises EventLogined at once when already signed in; a call made while a login is pending is
	/// ignored and raises no event.
	/// </summary>
	public void Authenticate()
	{
		if (Authenticated)
		{
			EventLogined.SafeInvoke();
			return;
		}
		if (m_isAuthing)
		{
			return;
		}

		// Saved games must be enabled and the platform activated before Social.localUser refers to
		// Play Games.
		var config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames().Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();

		m_isAuthing = true;
		Social.localUser.Authenticate((bool success) =>
		{
			// Cleared before raising events so that handlers can call Authenticate again.
			m_isAuthing = false;
			if (success)
			{
				Log("Login OK. ID: " + Social.localUser.id);
				EventLogined.SafeInvoke();
			}
			else
			{
				EventLoginFailed.SafeInvoke();
			}
		});
	}

	public void SignOut()
	{
		PlayGamesPlatform pluginInstance = Social.Active as PlayGamesPlatform;
		pluginInstance.SignOut();
	}
	public void LoadFromCloud()
	{
		PlayGamesPlatform pluginInstance = Social.Active as PlayGamesPlatform;
		pluginInstance.SavedGame.FetchAllSavedGames(DataSource.ReadCacheOrNetwork, OnLoadGameSelected);
	}

	/// <summary>
	/// The bytes are held until the open callback commits them; a second call before then replaces
	/// the pending bytes.
	/// </summary>
	public void SaveProgress(byte[] data)
	{
		m_saveData = data;
		PlayGamesPlatform pluginInstance = Social.Active as PlayGamesPlatform;
		pluginInstance.SavedGame.OpenWithAutomaticConflictResolution(
			CloudSaveName,
			DataSource.ReadCacheOrNetwork,
			ConflictResolutionStrategy.UseUnmerged,
			OnSavedGameViewOpened);
	}
	#endregion

	#region Private methods
	/// <summary>
	/// Only the file named CloudSaveName counts; no match raises EventDataLoadFailed, not
	/// EventDataLoadNotFound.
	/// </summary>
	private void OnLoadGameSelected(SavedGameRequestStatus status, List<ISavedGameMetadata> games)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			foreach (ISavedGameMetadata game in games)
			{
				if (game.Filename == CloudSaveName)
				{
					Log("Find saved game. Start data load");
					PlayGamesPlatform pluginInstance = Social.Active as PlayGamesPlatform;
					pluginInstance.SavedGame.OpenWithAutomaticConflictResolution(
						CloudSaveName,
						DataSource.ReadCacheOrNetwork,
						ConflictResolutionStrategy.UseOriginal,
						OnLoadGameViewFinished);
					return;
				}
			}

			EventDataLoadFailed.SafeInvoke();
		}
		else
		{
			EventDataLoadFailed.SafeInvoke();
		}
	}

	private void OnLoadGameViewFinished(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			PlayGamesPlatform pluginInstance = Social.Active as PlayGamesPlatform;
			pluginInstance.SavedGame.ReadBinaryData(game, OnGameDataLoaded);
		}
		else
		{
			EventDataLoadFailed.SafeInvoke();
		}
	}



	private void OnSavedGameViewOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			byte[] degreesToEncode = m_saveData;
			SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
			builder = builder.WithUpdatedDescription("Saved Game at " + DateTime.Now);

			SavedGameMetadataUpdate updatedMetadata = builder.Build();

			PlayGamesPlatform pluginInstance = Social.Active as PlayGamesPlatform;
			pluginInstance.SavedGame.CommitUpdate(game, updatedMetadata,
							  degreesToEncode, OnGameDataWritten);

		}
		else
		{
			EventDataSaveFailed.SafeInvoke();
		}

		// Cleared on success and failure alike; CommitUpdate has already been given the array.
		m_saveData = null;
	}

	private void OnGameDataWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			Log("Game data saved");
			EventDataSaved.SafeInvoke();
		}
		else
		{
			EventDataSaveFailed.SafeInvoke();
		}
	}

	private void OnGameDataLoaded(SavedGameRequestStatus status, byte[] data)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			// A successful read that returns null raises EventDataLoadNotFound instead of
			// EventDataLoaded.
			if (data == null)
			{
				Log("Data does not exist");
				EventDataLoadNotFound.SafeInvoke();
				return;
			}

			EventDataLoaded.SafeInvoke(data);
		}
		else
		{
			EventDataLoadFailed.SafeInvoke();
		}
	}
	#endregion
}
