/*
 * Loads the room asset bundle when needed and dresses a room scene with the wall material and the
 * window, left-group and right-group meshes chosen in the player's profile. Awake hides the room
 * behind a solid black camera background. Start calls LoadRoomContent, which applies the design
 * either at once or when the bundle load completes; the camera is then restored, the room shown
 * and EventRoomBundleLoaded raised. ApplyRoomProp can also be called later for a single category,
 * and each call reports the loaded asset through EventPropWasSet. OnDestroy unloads the room
 * bundle if it is still loaded.
 */
using UnityEngine;
using WelmeTix;
using System;

public class RoomDesignApplyer : MonoBehaviour
{
	[SerializeField]
	private GameObject m_roomRoot;

	[SerializeField]	
	private Camera m_camera;

	[SerializeField]
	private MeshRenderer m_walls;

	[SerializeField]
	private MeshFilter m_windowFilter;

	[SerializeField]
	private MeshRenderer m_windowRenderer;

	[SerializeField]
	private MeshFilter m_groupLeftFilter;

	[SerializeField]
	private MeshRenderer m_groupLeftRenderer;

	[SerializeField]
	private MeshFilter m_groupRightFilter;

	[SerializeField]
	private MeshRenderer m_groupRightRenderer;

	public event Action EventRoomBundleLoaded;

	public event Action<RoomPropCategory, RoomPropInfo> EventPropWasSet;

	private Color m_oldCameraColor;

	private CameraClearFlags m_oldCameraFlag;

	public void ApplyCurrentRoomDesign()
	{
		int walls = Profile.Instance.RoomSettings.SelectedRoomProps[RoomPropCategory.Wall];
		ApplyRoomProp(RoomPropCategory.Wall, walls);

		int window = Profile.Instance.RoomSettings.SelectedRoomProps[RoomPropCategory.Window];
		ApplyRoomProp(RoomPropCategory.Window, window);

		int groupLeft = Profile.Instance.RoomSettings.SelectedRoomProps[RoomPropCategory.GroupLeft];
		ApplyRoomProp(RoomPropCategory.GroupLeft, groupLeft);

		int groupRight = Profile.Instance.RoomSettings.SelectedRoomProps[RoomPropCategory.GroupRight];
		ApplyRoomProp(RoomPropCategory.GroupRight, groupRight);
	}

	/// <summary>
	/// The asset path is Room/&lt;category&gt;/&lt;name&gt;. Walls and windows use the category
	/// name plus the index as two digits, so Window with index 3 loads Room/Window/Window03. The
	/// group categories use the name of the index cast to their own enum. Walls must load a
	/// RoomMaterialInfo and the rest a RoomModelInfo, otherwise the cast throws.
	/// </summary>
	public void ApplyRoomProp(RoomPropCategory category, int index)
	{
		string propName = string.Empty;
		switch (category)
		{
		case RoomPropCategory.Wall:			
		case RoomPropCategory.Window:			
			propName = string.Format("{0}{1}", category.ToString(), index.ToString("D2"));
			break;

		case RoomPropCategory.GroupLeft:
			propName = ((RoomGroupLeftPropType)index).ToString();
			break;

		case RoomPropCategory.GroupRight:
			propName = ((RoomGroupRightPropType)index).ToString();
			break;

		default:
			throw new Exception("Unsupported room prop category '" + category + "'");
		}

		string path = string.Format("Room/{0}/{1}", category.ToString(), propName);
		RoomPropInfo propInfo = ResourceManager.Instance.LoadRoomAsset<RoomPropInfo>(path);

		switch (category)
		{
		case RoomPropCategory.Wall:
			RoomMaterialInfo material = (RoomMaterialInfo)propInfo;
			m_walls.material = material.Material;
			break;

		case RoomPropCategory.Window:
			RoomModelInfo window = (RoomModelInfo)propInfo;
			m_windowFilter.mesh = window.Mesh;
			m_windowRenderer.material = window.Material;
			break;

		case RoomPropCategory.GroupLeft:
			RoomModelInfo shelf = (RoomModelInfo)propInfo;
			m_groupLeftFilter.mesh = shelf.Mesh;
			m_groupLeftRenderer.material = shelf.Material;
			break;

		case RoomPropCategory.GroupRight:
			RoomModelInfo plate = (RoomModelInfo)propInfo;
			m_groupRightFilter.mesh = plate.Mesh;
			m_groupRightRenderer.material = plate.Material;
			break;

		default:
			throw new Exception("Unsupported room prop category '" + category + "'");
		}

		EventPropWasSet.SafeInvoke(category, propInfo);
	}

	protected void Awake()
	{
		m_oldCameraColor =m_camera.backgroundColor;
		m_oldCameraFlag = m_camera.clearFlags;

		// The black solid background covers the scene until OnRoomBundleLoaded restores the saved
		// settings.
		m_camera.backgroundColor = Color.black;
		m_camera.clearFlags = CameraClearFlags.SolidColor;

		m_roomRoot.SetActive(false);
	}

	protected void Start()
	{
		LoadRoomContent();
	}

	protected void OnDestroy()
	{
		if( ResourceManager.Instance.IsAssetBundleLoaded(AssetBundleType.Room) )
		{
			ResourceManager.Instance.UnloadAssetBundle(AssetBundleType.Room);
		}
	}

	protected void Reset()
	{
		m_roomRoot = null;
		m_camera = null;
		m_walls = null;
		m_windowFilter = null;
		m_windowRenderer = null;
		m_groupLeftFilter = null;
		m_groupLeftRenderer = null;
		m_groupRightFilter = null;
		m_groupRightRenderer = null;
	}

	private void LoadRoomContent()
	{
		// Every early exit applies the design straight away with a null bundle, so the room is
		// shown even when no bundle load is started.
		if( !ResourceManager.IsNeedLoadAssetBundleRoom() )
		{
			OnRoomBundleLoaded(null);
			return;
		}

		if( AssetBundleDownloader.IsAssetBundleFileNotExist(AssetBundleType.Room) )
		{
			OnRoomBundleLoaded(null);
			return;
		}

		if( ResourceManager.Instance.IsAssetBundleLoaded(AssetBundleType.Room))
		{
			OnRoomBundleLoaded(null);
			return;

		}
		ResourceManager.Instance.LoadAssetBundle(AssetBundleType.Room, OnRoomBundleLoaded);
	}

	private void OnRoomBundleLoaded(AssetBundle bundle)
	{
		ApplyCurrentRoomDesign();

		m_camera.backgroundColor = m_oldCameraColor;
		m_camera.clearFlags = m_oldCameraFlag;

		m_roomRoot.SetActive(true);

		EventRoomBundleLoaded.SafeInvoke();
	}

}
