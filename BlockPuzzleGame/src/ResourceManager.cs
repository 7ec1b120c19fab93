/*
 * Resolves paths, versioned names and loading for asset bundles, and keeps each loaded bundle in a
 * dictionary keyed by type. Loaders try Resources first and fall back to a bundle that must
 * already be in that dictionary, via LoadAssetBundle, which loads the downloaded file in a
 * main-thread coroutine. Static helpers give the download folder, the versioned file names and
 * which ages or room props need a bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ResourceManager : WelmeTix.SingletonManual<ResourceManager>
{
	public const string AssetBundleFolderName = "AssetBundles";
	public const string BunleExtention = "unity3d";

	const string ResourcePrefix = "Assets/Resources/";

	const string PrefabPostfix = "prefab";
	const string AssetPostfix = "asset";
	const string ImagePostfix = "png";

	/// <summary>
	/// Filled only by GetAssetBundle and emptied by UnloadAssetBundle and DeInit.
	/// </summary>
	readonly Dictionary<AssetBundleType, AssetBundle> m_bundles = new Dictionary<AssetBundleType, AssetBundle> ();

	static ResourceManager ()
	{
		// The download folder is under persistentDataPath, e.g.
		// "<persistentDataPath>/AssetBundles".
		AssetBundleDownloadFolderPath = Path.Combine (Application.persistentDataPath, AssetBundleFolderName);	
	}

	public static string PlatformBundlePath
	{
		get
		{
			// Streaming-assets folder plus the player platform name from GetAssetBundlePlatform.
			return Path.Combine (BundlePath, AssetBundleDownloader.GetAssetBundlePlatform ());
		}
	}

	public static string BundlePath
	{
		get
		{
			return BundlePathStreamingAssets;
		}
	}

	public static string BundlePathStreamingAssets
	{
		get
		{
			return Application.streamingAssetsPath;
		}
	}

	public static string AssetBundleDownloadFolderPath
	{
		get;
		private set;
	}

	public static Version GetAssetBundleVersion(AssetBundleType bundleType)
	{
		// First throws when the config has no entry for the type.
		var bundle = AssetBundleVersion.Instance().AssetBundleInfos.First (t => t.AssetBundleType == bundleType);

		return bundle.Version;
	}

	public static string GetAssetBundleName(AssetBundleType bundleType)
	{
		var version = GetAssetBundleVersion (bundleType);
		var name = bundleType.ToString ().ToLowerWithUnderscores ();

		// Example: version 1.2.3 gives "<name>_1.2.3.unity3d", since a three-part Version prints
		// three parts.
		return string.Format ("{0}_{1}.{2}", name, version.ToString (), BunleExtention);
	}

	public static bool IsNeedLoadAssetBundleRoom()
	{
		return true;
	}

	public static bool IsNeedLoadAssetBundleRoom(RoomPropCategory category, int index)
	{
		// Only indexes above 1 need the bundle; the category does not affect the result.
		return index > 1;
	}

	public static bool IsNeedLoadAssetBundleRoom(RoomGroupLeftPropType leftPropType)
	{
		return IsNeedLoadAssetBundleRoom (RoomPropCategory.GroupLeft, (int)leftPropType);
	}

	public static bool IsNeedLoadAssetBundleRoom (RoomGroupRightPropType rightPropType)
	{
		return IsNeedLoadAssetBundleRoom (RoomPropCategory.GroupRight, (int)rightPropType);
	}

	public static bool IsNeedLoadAssetBundleForAge(AnimalAge age)
	{
		return age != AnimalAge.Puppy;
	}

	public void LoadAssetBundle(AssetBundleType bundleType, Action<AssetBundle> callback)
	{
		AssetBundle bundle;
		// A cached bundle is returned at once; otherwise the callback fires once the coroutine
		// finishes.
		if (m_bundles.TryGetValue(bundleType, out bundle)) {
			callback.SafeInvoke (bundle);
			return;
		}

		var coroutine = GetAssetBundle (bundleType, callback);
		UnityMainThread.CallCoroutine(coroutine);
	}

	public void UnloadAssetBundle(AssetBundleType bundleType)
	{
		// Unload(true) also destroys objects loaded from the bundle; a type that is not loaded
		// throws KeyNotFoundException.
		m_bundles [bundleType].Unload (true);
		m_bundles.Remove (bundleType);
	}

	public bool IsAssetBundleLoaded(AssetBundleType bundleType)
	{
		return m_bundles.ContainsKey (bundleType);
	}

	public T LoadRoomAsset<T>(string path) where T : UnityEngine.Object
	{
		// Resources takes priority; the bundle is searched only when nothing is found there.
		var loadedAsset = Resources.Load(path, typeof(T));
		if (loadedAsset != null) {
			return (T)loadedAsset;
		}

		loadedAsset = LoadRoomResource (path, AssetPostfix);
		
		return (T)loadedAsset;
	}

	public T LoadAgePrefab<T>(AnimalAge age, string path) where T : UnityEngine.Object
	{
		var loadedAsset = Resources.Load(path, typeof(T));
		if (loadedAsset != null) {
			return (T)loadedAsset;
		}

		loadedAsset = LoadAgeResource (age, path, PrefabPostfix);
		// A prefab comes out of the bundle as a GameObject, so T must be a component on its root.
		var gameObjectAsset = (GameObject) loadedAsset;
		
		return gameObjectAsset.GetComponent<T>();
	}

	public T LoadAgeAsset<T>(AnimalAge age, string path) where T : UnityEngine.Object
	{
		var loadedAsset = Resources.Load(path, typeof(T));
		if (loadedAsset != null) {
			return (T)loadedAsset;
		}

		loadedAsset = LoadAgeResource (age, path, AssetPostfix);
	
		return (T)loadedAsset;
	}

	public Sprite LoadAgeImage(AnimalAge age, string path)
	{
		var loadedAsset = Resources.Load(path, typeof(Sprite));
		if (loadedAsset != null) {
			return (Sprite)loadedAsset;
		}

		var texture = (Texture2D) LoadAgeResource (age, path, ImagePostfix);
		// Wraps the whole texture in a sprite with a centred pivot.
		var rect = new Rect (0, 0, texture.width, texture.height);
		var pivot = new Vector2 (0.5f, 0.5f);
		var sprite = Sprite.Create (texture, rect, pivot);

		return sprite;
	}

	public UnityEngine.Object LoadRoomResource(string path, string extention)
	{
		AssetBundle bundle = null;
		// The bundle stays null unless LoadAssetBundle(Room) has completed first.
		if (!m_bundles.TryGetValue (AssetBundleType.Room, out bundle)) {
		}

		// Bundle asset paths keep the project layout, e.g. "Assets/Resources/<path>.asset".
		var resourcePath = string.Format ("{0}{1}.{2}", ResourcePrefix, path, extention);
		var resource = bundle.LoadAsset (resourcePath);

		return resource;
	}

	public UnityEngine.Object LoadAgeResource(AnimalAge age, string path, string extention)
	{
		var bundleType = age.ToBundleType ();

		AssetBundle bundle = null;
		if (!m_bundles.TryGetValue (bundleType, out bundle)) {
		}

		var resourcePath = string.Format ("{0}{1}.{2}", ResourcePrefix, path, extention);
		var resource = bundle.LoadAsset (resourcePath);

		return resource;
	}

	[System.Diagnostics.Conditional ("DEBUG_RESOURCE_MANAGER")]
	void Log(string msg)
	{
	}

	protected override void DeInit ()
	{
		base.DeInit ();

        // Unloads every cached bundle together with its loaded objects before clearing the cache.
        foreach (var kv in m_bundles)
        {
            kv.Value.Unload(true);
        }

        m_bundles.Clear ();
	}

	IEnumerator GetAssetBundle(AssetBundleType bundleType, Action<AssetBundle> callback)
	{		
		var path = AssetBundleDownloadFolderPath;
		path = Path.Combine (path, GetAssetBundleName (bundleType));

		AssetBundle bundle = null;
		// Reads the downloaded file from the local download folder, not from the server.
		UnityWebRequest www = UnityWebRequest.GetAssetBundle (path);
		yield return www.Send ();

		var handler = (DownloadHandlerAssetBundle)www.downloadHandler;
		bundle = handler.assetBundle;

		AssetBundle existing;
		// If another coroutine has cached this type in the meantime, that bundle is kept and the
		// dictionary Add is skipped, since Add throws on a duplicate key.
		if (m_bundles.TryGetValue (bundleType, out existing)) {
			bundle = existing;
		} else {
			m_bundles.Add (bundleType, bundle);
		}
		callback.Invoke (bundle);
	}
}
