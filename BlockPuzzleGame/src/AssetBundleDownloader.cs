/*
 * Downloads a list of asset bundles one after another over HTTP into the download folder,
 * reporting progress and a final result. For each bundle it sends a HEAD request for the length,
 * then opens or resumes a ".temp" file. It then sends a GET with a Range starting at the file's
 * current length and reads the body in chunks until a zero-length read, when the temp file is
 * renamed and the next bundle starts. Every async step registers a SyncData deadline that a
 * main-thread coroutine polls each frame; whichever of the completion callback or the timeout
 * first sets IsFinished under the m_syncDatas lock handles the step. Failures increment a shared
 * try counter, and the run ends with an Internet error on the third failure of a phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;

/// <summary>
/// Progress snapshot for the progress callback: byte counts of the current file, or 1 of 1 when a
/// file is skipped.
/// </summary>
public struct AssetBundleDownloadProcess
{
	public long CurrentDownloaded { get; set; }
	public long TotalSize { get; set; }
	public int CurrentFile { get; set; }
	public int TotalFiles { get; set; }
	public string FileName { get; set; }
};

public class AssetBundleDownloader
{
	/// <summary>
	/// Deadline and timeout action for one pending async step; IsFinished is claimed under the
	/// m_syncDatas lock by the completion callback, the timeout or CancelWaitAll, and only the
	/// first claimant acts.
	/// </summary>
	class SyncData
	{
		public bool IsFinished
		{
			get;
			set;
		}

		DateTime EndTime
		{
			get;
			set;
		}

		Action Callback
		{
			get;
			set;
		}

		public bool IsTimeOut
		{
			get
			{
				return EndTime <= DateTime.UtcNow;
			}
		}

		public SyncData(DateTime endTime, Action callback)
		{
			EndTime = endTime;
			Callback = callback;
		}

		public void CallCallback()
		{
			Callback.SafeInvoke();
		}
	}

	static readonly string AssetBundlesUrl = ServerAddress.Web("203.0.113.10") + "/assetbundles/";

	const string TempFileExtention = "temp";

	/// <summary>
	/// Milliseconds for HttpWebRequest.Timeout, which does not bound BeginGetResponse;
	/// ManualTimeout (seconds, via WaitFor) covers the async calls.
	/// </summary>
	const int DefaultTimeout = 5000;
	const int ManualTimeout = 6;

	/// <summary>
	/// Milliseconds; both are passed to Thread.Sleep on whichever thread is running the chain.
	/// </summary>
	const int RetrySleepTime = 1;
	const int PauseSleepTime = 250;
	const int MaxRetryCount = 3;
	/// <summary>
	/// Reused for every read, which works because only one BeginRead is outstanding at a time.
	/// </summary>
	const int BufferSize = 1024000;

	readonly byte[] m_buffer = new byte[BufferSize];

	readonly List<SyncData> m_syncDatas = new List<SyncData> ();

	readonly List<AssetBundleType> m_bundleTypes;
	Action<AssetBundleDownloadProcess> m_progressCallback;
	Action<AssetBundleErrorType> m_completeCallback;
		
	int m_triesCount;
	/// <summary>
	/// Index into m_bundleTypes; reaching Count means every bundle is done.
	/// </summary>
	int m_currentFileIndex;

	long m_fileLength;
	/// <summary>
	/// Bytes already in the temp file; it is both the Range start for a resumed GET and the
	/// progress numerator.
	/// </summary>
	long m_fileOffset;
	Uri m_requestUri;
	HttpWebRequest m_request;
	Stream m_responseStream;
	FileStream m_fileStream;

	public AssetBundleDownloader (List<AssetBundleType> bundleList, Action<AssetBundleDownloadProcess> progressCallback, Action<AssetBundleErrorType> completeCallback)
	{
		m_bundleTypes = bundleList;
		m_progressCallback = progressCallback;
		m_completeCallback = completeCallback;
	}

	public bool IsWorking
	{
		get
		{
			return IsStarted && !IsPaused && !IsStopped && !IsFinished;
		}
	}

	public bool IsStarted
	{
		get;
		private set;
	}

	public bool IsPaused
	{
		get;
		private set;
	}

	public bool IsStopped
	{
		get;
		private set;
	}

	public bool IsFinished
	{
		get;
		private set;
	}

	/// <summary>
	/// Set once a GET response stream has been obtained for some bundle.
	/// </summary>
	public bool IsDownloadingStarted
	{
		get;
		private set;
	}

	AssetBundleType CurrentBundle
	{
		get
		{
			return m_bundleTypes [m_currentFileIndex];
		}
	}

	/// <summary>
	/// Editor platforms map to their player names so the editor requests the same folder as a
	/// standalone build, e.g. WindowsEditor gives "WindowsPlayer".
	/// </summary>
	public static string GetAssetBundlePlatform ()
	{
		switch(Application.platform)
		{
			case RuntimePlatform.WindowsEditor:
				return RuntimePlatform.WindowsPlayer.ToString ();
			case RuntimePlatform.OSXEditor:
				return RuntimePlatform.OSXPlayer.ToString ();
			default:
				return Application.platform.ToString ();
		}
	}

	/// <summary>
	/// Sends a HEAD request for the local file through UnityWebRequest and spins on the calling
	/// thread until it completes; any HTTP or network error counts as the file being absent.
	/// </summary>
	public static bool IsAssetBundleFileNotExist(AssetBundleType bundleType)
	{
		var fileName = ResourceManager.GetAssetBundleName (bundleType);
		var path = Path.Combine (ResourceManager.AssetBundleDownloadFolderPath, fileName);	

		var www = UnityEngine.Networking.UnityWebRequest.Head (path);
		var asyncOperation = www.Send ();

		while (!asyncOperation.isDone) { }

		return www.isHttpError || www.isNetworkError;
	}

	/// <summary>
	/// The timeout coroutine starts before any request so that the first deadline is already
	/// watched; the first steps up to BeginGetResponse run on the caller's thread.
	/// </summary>
	public void StartDownload ()
	{
		IsStarted = true;
		IsDownloadingStarted = false;

		UnityMainThread.CallCoroutine (WaitForEnum ());

		ClearOldBundles ();

		if (!Directory.Exists (ResourceManager.AssetBundleDownloadFolderPath)) {
			Directory.CreateDirectory (ResourceManager.AssetBundleDownloadFolderPath);
		}

		DownloadNextAssetBundle ();
	}

	public void PauseDownload ()
	{
		IsPaused = true;
	}

	public void ResumeDownload ()
	{
		IsPaused = false;
	}

	/// <summary>
	/// Takes effect only at the next CheckStop; the callbacks are cleared first, so the Stopped
	/// result reaches no listener.
	/// </summary>
	public void StopDownloading ()
	{
		IsStopped = true;

		m_progressCallback = null;
		m_completeCallback = null;
	}

	public void SetNextFile()
	{
		m_currentFileIndex += 1;
	}

	[System.Diagnostics.Conditional ("DEBUG_ASSET_BUNDLE_DOWNLOADER")]
	void Log (string msg)
	{
	}

	/// <summary>
	/// True once the index has moved past the end, e.g. with 3 bundles after SetNextFile brings it
	/// to 3.
	/// </summary>
	bool IsLastFile ()
	{
		return m_currentFileIndex == m_bundleTypes.Count;
	}

	void OnProcessChanged (long curValue, long maxValue)
	{
		var fileName = ResourceManager.GetAssetBundleName (m_bundleTypes [m_currentFileIndex]);

		var data = new AssetBundleDownloadProcess {
			CurrentDownloaded = curValue,
			TotalSize = maxValue,
			CurrentFile = m_currentFileIndex,
			TotalFiles = m_bundleTypes.Count,
			FileName = fileName
		};

		m_progressCallback.SafeInvoke (data);
	}

	/// <summary>
	/// Setting IsFinished also ends the WaitForEnum loop.
	/// </summary>
	void OnFinish (AssetBundleErrorType error)
	{
		CloseStreams ();
			
		IsFinished = true;
		m_completeCallback.SafeInvoke (error);
	}

	void CloseStreams ()
	{
		if (m_responseStream != null) {
			m_responseStream.Close ();
			m_responseStream = null;
		}
			
		if (m_fileStream != null) {
			m_fileStream.Close ();
			m_fileStream = null;
		}
	}

	void DownloadNextAssetBundle ()
	{
		if (IsLastFile ()) {
			OnFinish (AssetBundleErrorType.None);
			return;
		}
			
		// This name is the enum value plus ".temp", relative to the working directory; when such a
		// file exists, the bundle is reported as 1 of 1 and skipped by recursing to the next one.
		var fileTempName = string.Format ("{0}.{1}", CurrentBundle, TempFileExtention);
		if (File.Exists (fileTempName)) {
			SetNextFile ();

			OnProcessChanged (1, 1);
			DownloadNextAssetBundle ();
			return;
		}
			
		// Each bundle starts with a fresh try budget.
		m_triesCount = 0;
		DownloadFile ();
	}

	void DownloadFile ()
	{
		// Example URL: platform "android" and version 1.2.3 give
		// ".../android/1_2_3/<name>.unity3d".
		var platform = GetAssetBundlePlatform ().ToLower();

		var version = ResourceManager.GetAssetBundleVersion (CurrentBundle);
		var versionStr = string.Format ("{0}_{1}_{2}", version.Major, version.Minor, version.Build);

		var bundleName = string.Format ("{0}.{1}", CurrentBundle.ToString().ToLowerWithUnderscores (), ResourceManager.BunleExtention);
		var urlString = string.Format ("http://{0}{1}/{2}/{3}", AssetBundlesUrl, platform, versionStr, bundleName);
		
		m_requestUri = new Uri (urlString);
		
		while (true) {
			if (CheckStop ()) {
				return;
			}

			// The deadline is registered before BeginGetResponse so that a call that never
			// completes still times out.
			SyncData syncData = WaitFor (DownloadFileTimeoutCallback, ManualTimeout);
		
			try {
				m_request = (HttpWebRequest)WebRequest.Create (m_requestUri);
				m_request.Method = "HEAD";
				m_request.Timeout = DefaultTimeout;
				// Errors thrown synchronously count as a try here; asynchronous errors arrive in
				// OnDownloadedFileHead.
				m_request.BeginGetResponse (OnDownloadedFileHead, syncData);
			} catch (Exception) {
				if (HandleDownloadFileError ()) {
					break;
				}

				Thread.Sleep (RetrySleepTime);
				continue;
			}

			break;
		}
	}
		
	void DownloadFileResponseStream ()
	{
		while (true) {
			if (CheckStopPause ()) {
				return;
			}
				
			var syncData = WaitFor (DownloadFileResponseTimeoutCallback, ManualTimeout);

			try {
				m_request = (HttpWebRequest)WebRequest.Create (m_requestUri);
					
				// Resume: request bytes from the offset onward; the checked cast throws for files
				// past int.MaxValue bytes, and that exception is handled like any other try
				// failure.
				if (m_fileOffset != 0)  {
					var offset = checked((int)m_fileOffset);
					m_request.AddRange (offset);
				}
					
				m_request.Timeout = DefaultTimeout;
				m_request.BeginGetResponse (OnDownloadedFileResponseStream, syncData);
			} catch (Exception) {
				if (HandleDownloadFileResponseError ()) {
					break;
				}

				Thread.Sleep (RetrySleepTime);
				continue;
			}	

			break;
		}
	}

	/// <summary>
	/// Issues one BeginRead; OnDownloadedData calls back here, so the reads form a chain instead of
	/// a loop.
	/// </summary>
	void DownloadData ()
	{
		if (CheckStopPause ()) {
			return;
		}

		var syncData = WaitFor (DownloadDataTimeoutCallback, ManualTimeout);

		try {
			m_responseStream.BeginRead (m_buffer, 0, BufferSize, OnDownloadedData, syncData);
		} catch (Exception) {
			RetryDownloadData ();
		}
	}

	/// <summary>
	/// Runs on a thread-pool thread; the claim under the lock stops it from acting after the
	/// timeout has already retried this step.
	/// </summary>
	void OnDownloadedFileHead(IAsyncResult result)
	{
		var syncData = (SyncData)result.AsyncState;
		lock (m_syncDatas) {
			if (syncData.IsFinished) {
				return;
			}
			syncData.IsFinished = true;
		}

		try {
			using (var response = m_request.EndGetResponse (result)) {
				// ContentLength can be -1 when the server omits it; it is used only as the
				// progress total.
				m_fileLength = response.ContentLength;
			}
		} catch (Exception) {
			RetryDownloadFile ();
			return;
		}

		m_request = null;

		var bundleName = ResourceManager.GetAssetBundleName (CurrentBundle);
		var fileTempName = string.Format ("{0}.{1}", bundleName, TempFileExtention);
		var filePath = Path.Combine (ResourceManager.AssetBundleDownloadFolderPath, fileTempName);

		// An existing temp file is reopened at position 0 and moved to its end by seeking Length
		// from the current position, so new bytes append and the length becomes the Range start.
		if (File.Exists (filePath)) {
			m_fileStream = File.OpenWrite (filePath);
			m_fileOffset = m_fileStream.Length;
			m_fileStream.Seek (m_fileOffset, SeekOrigin.Current);
		} else {
			m_fileStream = new FileStream (filePath, FileMode.Create);
			m_fileOffset = 0;
		}
			
		// The GET phase gets its own try budget after a successful HEAD.
		m_triesCount = 0;
		DownloadFileResponseStream ();
	}

	void OnDownloadedFileResponseStream(IAsyncResult result)
	{
		var syncData = (SyncData)result.AsyncState;
		lock (m_syncDatas) {
			if (syncData.IsFinished) {
				return;
			}
			syncData.IsFinished = true;
		}

		try {
			// The response itself is kept open through its stream, which CloseStreams or a retry
			// closes.
			var response = m_request.EndGetResponse (result);
			m_responseStream = response.GetResponseStream ();

			if (m_responseStream == null) {
				throw new Exception("Response stream is null");
			}
		} catch (Exception) {
			RetryDownloadFileResponse ();
			return;
		}

		IsDownloadingStarted = true;

		DownloadData ();
	}

	void OnDownloadedData(IAsyncResult result)
	{
		var syncData = (SyncData)result.AsyncState;
		lock (m_syncDatas) {
			if (syncData.IsFinished) {
				return;
			}
			syncData.IsFinished = true;
		}

		int readLength = 0;
		try {
			readLength = m_responseStream.EndRead (result);	
		} catch (Exception) {
			RetryDownloadData ();
			return;
		}

		// A zero-length read marks the end of the body; streams are closed before File.Move so the
		// temp file is no longer held open.
		if (readLength == 0) {	
			CloseStreams ();

			var fileName = ResourceManager.GetAssetBundleName (CurrentBundle);
			var fileTempName = string.Format ("{0}.{1}", fileName, TempFileExtention);

			var filePath = Path.Combine (ResourceManager.AssetBundleDownloadFolderPath, fileTempName);
			var renamedFilePath = Path.Combine (ResourceManager.AssetBundleDownloadFolderPath, fileName);

			File.Move (filePath, renamedFilePath);

			SetNextFile ();
			DownloadNextAssetBundle ();

			return;
		}

		try {
			m_fileStream.Write (m_buffer, 0, readLength);
		} catch (Exception) {
			// A disk write failure ends the whole run with Saving and is not retried.
			OnFinish (AssetBundleErrorType.Saving);
			return;
		}
			
		m_fileOffset += readLength;

		// Example: after reads totalling 2,048,000 bytes of a 5,000,000-byte file, the callback
		// gets 2,048,000 and 5,000,000.
		OnProcessChanged (m_fileOffset, m_fileLength);

		DownloadData ();
	}

	/// <summary>
	/// Timeout callbacks run on the main thread from WaitForEnum; passing false skips the sleep
	/// there, and the retried chain continues on that thread.
	/// </summary>
	void DownloadFileTimeoutCallback ()
	{
		m_request.Abort ();
		RetryDownloadFile (false);
	}

	void DownloadFileResponseTimeoutCallback ()
	{
		m_request.Abort ();
		RetryDownloadFileResponse (false);
	}

	void DownloadDataTimeoutCallback ()
	{
		m_request.Abort ();
		RetryDownloadData (false);
	}
		
	bool CheckStop ()
	{
		if (IsStopped) {
			OnFinish (AssetBundleErrorType.Stopped);
			return true;
		}

		return false;
	}

	/// <summary>
	/// While paused, blocks the current thread and polls every 250 ms; a stop during the pause
	/// still finishes with Stopped.
	/// </summary>
	bool CheckStopPause ()
	{
		while (true) {			
			if (CheckStop ()) {
				return true;
			}

			if (!IsPaused) {
				break;
			}

			Thread.Sleep (PauseSleepTime);	
		}

		return false;
	}

	/// <summary>
	/// Deletes every subfolder and every file whose name does not start with a current versioned
	/// bundle name, so files from other versions go, and current ".temp" files stay for resuming.
	/// Each AssetBundleType needs an AssetBundleVersion entry, or GetAssetBundleName throws.
	/// </summary>
	void ClearOldBundles ()
	{
		var dir = new DirectoryInfo (ResourceManager.AssetBundleDownloadFolderPath);	
		if (!dir.Exists) {
			return;
		}
			
		var assetBundleDirs = dir.GetDirectories ();
		foreach (var d in assetBundleDirs) {
			d.Delete (true);	
		}
			
		var bundleFileNames = ((AssetBundleType[])Enum.GetValues (typeof(AssetBundleType))).
			Select (ResourceManager.GetAssetBundleName).ToArray ();
			
		var fileInfos = dir.GetFiles ();
		foreach (var fileInfo in fileInfos) {
			if (!bundleFileNames.Any (t => fileInfo.Name.StartsWith (t))) {
				fileInfo.Delete ();
			}
		}
	}

	void RetryDownloadFile (bool isNeedSleep = true)
	{
		// On the third failure the run has already finished inside the handler, so nothing is
		// retried.
		if (HandleDownloadFileError ()) {
			return;
		}
			
		if (isNeedSleep) {
			Thread.Sleep (RetrySleepTime);
		}

		DownloadFile ();
	}

	/// <summary>
	/// Cancels every pending deadline so stale timeouts cannot fire a second retry, then counts the
	/// try; tries 1 and 2 return false and try 3 finishes with Internet.
	/// </summary>
	bool HandleDownloadFileError ()
	{
		CancelWaitAll ();

		m_triesCount += 1;
		if (m_triesCount == MaxRetryCount) {
			OnFinish (AssetBundleErrorType.Internet);
			return true;
		}

		return false;
	}

	void RetryDownloadFileResponse (bool isNeedSleep = true)
	{
		// The stream from a previous attempt is closed before a new GET replaces it.
		if (m_responseStream != null) {
			m_responseStream.Close ();
			m_responseStream = null;
		}

		if (HandleDownloadFileResponseError ()) {
			return;
		}
			
		if (isNeedSleep) {
			Thread.Sleep (RetrySleepTime);
		}

		DownloadFileResponseStream ();
	}

	bool HandleDownloadFileResponseError ()
	{
		CancelWaitAll ();

		m_triesCount += 1;
		if (m_triesCount == MaxRetryCount) {
			OnFinish (AssetBundleErrorType.Internet);
			return true;
		}

		return false;
	}

	/// <summary>
	/// A failed or timed-out read restarts from the GET with a Range at m_fileOffset, so bytes
	/// already written to disk are kept.
	/// </summary>
	void RetryDownloadData (bool isNeedSleep = true)
	{
		m_responseStream.Close ();
		m_responseStream = null;

		CancelWaitAll ();

		m_triesCount += 1;
		if (m_triesCount == MaxRetryCount) {
			OnFinish (AssetBundleErrorType.Internet);
			return;
		}
			
		if (isNeedSleep) {
			Thread.Sleep (RetrySleepTime);
		}

		DownloadFileResponseStream ();
	}

	SyncData WaitFor (Action callback, float timeout)
	{
		// Deadline in UTC, e.g. a timeout of 6 expires six seconds after registration.
		var syncData = new SyncData (DateTime.UtcNow.AddSeconds(timeout), callback);
		lock (m_syncDatas) {
			m_syncDatas.Add (syncData);	
		}

		return syncData;
	}

	/// <summary>
	/// Entries are only marked here; WaitForEnum removes them on the next frame.
	/// </summary>
	void CancelWaitAll ()
	{
		lock (m_syncDatas) {
			m_syncDatas.ForEach (t => { t.IsFinished = true; });	
		}
	}

	/// <summary>
	/// Runs at the end of each frame on the main thread until the run finishes or stops. Timeout
	/// callbacks run while the lock is held; Monitor locks are reentrant, so their WaitFor and
	/// CancelWaitAll calls on this thread do not deadlock. The index loop tolerates entries added
	/// during iteration, and i-- compensates for each RemoveAt.
	/// </summary>
	IEnumerator WaitForEnum ()
	{
		while (!IsFinished && !IsStopped) {
			yield return new WaitForEndOfFrame();

			lock (m_syncDatas)  {
				for (var i = 0; i < m_syncDatas.Count; i++) {
					var syncData = m_syncDatas [i];

					if (syncData.IsFinished) {
						m_syncDatas.RemoveAt (i);
						i--;
					} else if (syncData.IsTimeOut) {
						syncData.IsFinished = true;
						syncData.CallCallback ();
						m_syncDatas.RemoveAt (i);
						i--;
					}
				}
			}
		}
	}
}
