// Stand-in for Google Play Games (GooglePlayGames): a local account that authenticates, and the account's saved games
// kept, as the service keeps them on its servers, in one folder shared by every install on this machine: the setting
// PLAY_GAMES_SAVED_GAMES (environment) names it, by default PlayGamesSavedGames under the system's temp folder
// (<name>.bin data, <name>.meta description line); saved-game requests answer on the next frame, as the service
// answers later.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		private static PlayGamesPlatform s_instance;
		private readonly LocalUser m_user = new LocalUser();
		private readonly ISavedGameClient m_savedGame = new FileSavedGameClient();

		public static PlayGamesPlatform Instance { get { return s_instance ?? (s_instance = new PlayGamesPlatform()); } }

		public ILocalUser localUser { get { return m_user; } }

		public ISavedGameClient SavedGame { get { return m_savedGame; } }

		/// <summary>
		/// The configuration is ignored in this stub, so saved games work whether or not
		/// EnableSavedGames was set; the library keeps it for the client it builds.
		/// </summary>
		public static void InitializeInstance(PlayGamesClientConfiguration configuration) { }

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public void SignOut()
		{
			// Signing out drops the singleton here, so the next Instance is a new platform whose
			// local user must authenticate again.
			s_instance = null;
			Social.Active = null;
		}
	}

	internal class FileSavedGameClient : ISavedGameClient
	{
		private class Metadata : ISavedGameMetadata
		{
			public string Filename { get; set; }
			public string Description { get; set; }
			public DateTime LastModifiedTimestamp { get; set; }
		}

		private static string Folder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable("PLAY_GAMES_SAVED_GAMES");
				return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "PlayGamesSavedGames") : folder;
			}
		}
		private static string DataPath(string name) { return Path.Combine(Folder, name + ".bin"); }
		private static string MetaPath(string name) { return Path.Combine(Folder, name + ".meta"); }

		private static Metadata Load(string name)
		{
			string meta = MetaPath(name);
			return new Metadata
			{
				Filename = name,
				Description = File.Exists(meta) ? File.ReadAllText(meta) : string.Empty,
				LastModifiedTimestamp = File.Exists(DataPath(name)) ? File.GetLastWriteTimeUtc(DataPath(name)) : DateTime.MinValue
			};
		}

		/// <summary>
		/// Every request in this client answers Success. It does not check that the user signed in
		/// or that the metadata came from an open call, and it ignores the data source and the
		/// conflict strategy.
		/// </summary>
		public void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback)
		{
			List<ISavedGameMetadata> games = Directory.Exists(Folder)
				? Directory.GetFiles(Folder, "*.bin").Select(f => (ISavedGameMetadata)Load(Path.GetFileNameWithoutExtension(f))).ToList()
				: new List<ISavedGameMetadata>();
			Later(() => callback(SavedGameRequestStatus.Success, games));
		}

		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
			Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
		{
			Later(() => completedCallback(SavedGameRequestStatus.Success, Load(filename)));
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			string path = DataPath(metadata.Filename);
			Later(() => completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : null));
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			Directory.CreateDirectory(Folder);
			// Null data is stored as an empty file, and the description file is left as it was
			// when the update sets none.
			File.WriteAllBytes(DataPath(metadata.Filename), updatedBinaryData ?? new byte[0]);
			if (updateForMetadata.UpdatedDescription != null)
			{
				File.WriteAllText(MetaPath(metadata.Filename), updateForMetadata.UpdatedDescription);
			}
			Later(() => callback(SavedGameRequestStatus.Success, Load(metadata.Filename)));
		}

		private static void Later(Action answer)
		{
			UnityMainThread.CallCoroutine(Answer(answer));
		}

		private static IEnumerator Answer(Action answer)
		{
			yield return null;
			answer();
		}
	}

	public interface TokenClient { }
}

namespace GooglePlayGames.Native.PInvoke
{
	public class PlatformConfiguration { }
}

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public bool EnableSavedGames { get; private set; }

		public class Builder
		{
			private bool m_enableSavedGames;
			public Builder EnableSavedGames() { m_enableSavedGames = true; return this; }
			public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration { EnableSavedGames = m_enableSavedGames }; }
		}
	}

	public enum CommonStatusCodes { Success = 0 }
	public enum ResponseStatus { Success = 1 }
	public class PlayerStats { }
}

namespace GooglePlayGames.BasicApi.Events
{
	public interface IEvent { }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class Invitation { }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus { Success = 1, TimeoutError = -1, InternalError = -2, AuthenticationError = -3, BadInputError = -4 }
	public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged }

	public interface ISavedGameMetadata
	{
		string Filename { get; }
	}

	public struct SavedGameMetadataUpdate
	{
		public string UpdatedDescription { get; private set; }

		public struct Builder
		{
			private string m_description;
			public Builder WithUpdatedDescription(string description) { m_description = description; return this; }
			public SavedGameMetadataUpdate Build() { return new SavedGameMetadataUpdate { UpdatedDescription = m_description }; }
		}
	}

	public interface ISavedGameClient
	{
		void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback);
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
			Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}
}

namespace Com.Google.Android.Gms.Common.Api
{
	public class GoogleApiClient { }
	public class Status { }
	public class PendingResult<R> { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
	public interface PlayerStats { }
	public class Stats_LoadPlayerStatsResultObject { }
}
