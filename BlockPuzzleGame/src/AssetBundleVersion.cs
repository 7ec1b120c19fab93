/*
 * Config asset listing a version string for each asset bundle type, loaded once from Resources
 * under the name "AssetBundleVersion" and cached in a static field. Callers read AssetBundleInfos
 * to find a type's version, which builds bundle file names and download URLs.
 */
using System;
using UnityEngine;

[CreateAssetMenu (fileName = FileName, menuName = "Configs/" + FileName)]
public class AssetBundleVersion : ScriptableObject
{
	[Serializable]
	public class AssetBundleInfo
	{
		[SerializeField] AssetBundleType m_bundleType = AssetBundleType.AgeAdult;
		[SerializeField] string m_version = "1.0.0";

		public AssetBundleType AssetBundleType
		{
			get
			{
				return m_bundleType;
			}
		}

		public System.Version Version
		{
			get
			{
				// Parsed on each access, e.g. "1.2.3" gives Major 1, Minor 2, Build 3; a malformed
				// string throws.
				return new Version (m_version);
			}
		}
	}

	const string FileName = "AssetBundleVersion";

	[SerializeField] AssetBundleInfo[] m_assetBundleInfos = new AssetBundleInfo[0];

	static AssetBundleVersion m_instance;

	public AssetBundleInfo[] AssetBundleInfos
	{
		get
		{
			return m_assetBundleInfos;
		}
	}

	/// <summary>
	/// Returns null when no such asset exists in Resources, and then tries the load again on the
	/// next call.
	/// </summary>
	public static AssetBundleVersion TryGetInstance()
	{
		if (m_instance == null) {
			m_instance = Resources.Load <AssetBundleVersion>(FileName);
		}
		return m_instance;
	}

	public static AssetBundleVersion Instance()
	{
		if (m_instance == null) {
			m_instance = TryGetInstance ();
		}
		return m_instance;
	}
}
