/*
 * Warns the player when the installed build is older than the latest version the server reported,
 * and refreshes that stored value. On enable it compares MultiplayerManager.BuildVersion with the
 * version saved in the profile and shows the VersionOutOfDate message if the build is older. It
 * then fetches the server version and saves it in three-part form. The static s_alreadyChecked
 * stops repeats for the rest of the process once the stored version was found newer or a server
 * reply arrived. A newly fetched version therefore only takes effect on a later launch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using WelmeTix;
using UnityEngine;

using Object = UnityEngine.Object;

public class VersionChecker : MonoBehaviour {
	#region Constants
	private const float WaitSecondsIncrement = 30f;
	private const string VersionKey = "version";
	#endregion

	#region Static fields
	private static bool s_alreadyChecked;
	#endregion

	#region Fields
	private Version m_version;

	/// <summary>
	/// Delay before the next retry after a failed request. It grows by WaitSecondsIncrement each
	/// time, giving waits of 30, 60, 90 seconds and so on.
	/// </summary>
	private float m_waitingSeconds = WaitSecondsIncrement;
	#endregion

	#region Properties
	private string ServerVersionAddress {
		get {
			string platformName = RuntimePlatform.Android.ToString().ToLower();
			return string.Format("http://{0}/versiong.php?platform={1}", ServerAddress.Web("203.0.113.10"), platformName);
		}
	}
	#endregion

	#region Methods
	protected void Awake() {
		m_version = MultiplayerManager.BuildVersion;
	}
	protected void OnEnable() {
		// сравнить с локально сохраненной
		if (s_alreadyChecked) {
			return;
		}
		string verFromDevice = SingletonManual<Profile>.Instance.ApplicationSettings.ServerVersion;
		if (!string.IsNullOrEmpty(verFromDevice)) {
			Version verFromDeviceVer = TryParseServerVersion(verFromDevice);
			if (m_version < verFromDeviceVer) {
				// Set even when the message board is busy and no prompt is shown.
				s_alreadyChecked = true;
				// делаем это вот так, потому что у других окон может быть таймаут
				if (!SingletonManual<MessageBoardManager>.Instance.IsShowing) {
					SingletonManual<MessageBoardManager>.Instance.Show(MessageBoardType.VersionOutOfDate, OnUpdateButtonPressed, OnCancelButtonPressed);
				}
			}
		}
		// или запросить с сервера
		StartCoroutine(CompareServerVersion());
	}

	private IEnumerator CompareServerVersion() {
		// запросить версию с сервера
		var www = new WWW(ServerVersionAddress);
		yield return www;
		// Only a transport error is retried. A reply that arrives but cannot be read still sets
		// s_alreadyChecked and ends the check.
		if (!string.IsNullOrEmpty(www.error)) {
			StartCoroutine(WaitForOtherTry());
			yield break;
		}
		s_alreadyChecked = true;

		var result = Json.Deserialize(www.text) as Dictionary<string, object>;
		if (result == null) {
			yield break;
		}
		object serverVersion = null;
		if (!result.TryGetValue(VersionKey, out serverVersion)) {
			yield break;
		}
		string serverVersionStr = serverVersion as string;
		if (serverVersionStr == null) {
			yield break;
		}
		Version parsedServerVersion = TryParseServerVersion(serverVersionStr);
		if (parsedServerVersion == null) {
			yield break;
		}

		// записать обновленную информацию о версии
		SingletonManual<Profile>.Instance.ApplicationSettings.ServerVersion = parsedServerVersion.ToString(fieldCount: 3);
	}

	private Version TryParseServerVersion(string strVer) {
		if (strVer.Length < 5) {
			return null;
		}
		string[] splits = strVer.Split('.');
		if (splits.Length != 3) {
			return null;
		}
		var numbers = new int[3];
		for (int i = 0; i < 3; i++) {
			if (!int.TryParse(splits[i], out numbers[i])) {
				return null;
			}
		}
		return new Version(numbers[0], numbers[1], numbers[2]);
	}

	private IEnumerator WaitForOtherTry() {
		yield return new WaitForSeconds(m_waitingSeconds);
		m_waitingSeconds += WaitSecondsIncrement;
		StartCoroutine(CompareServerVersion());
	}

	private void OnUpdateButtonPressed() {
		StoreRateController.OpenStore();
		SingletonManual<MessageBoardManager>.Instance.TryCloseMessage();
	}
	private void OnCancelButtonPressed() {
		SingletonManual<MessageBoardManager>.Instance.TryCloseMessage();
	}
	#endregion
}
