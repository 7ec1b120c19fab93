/*
 * Connects the room designer screen to the room applier and the shop. The designer view stays
 * hidden until the room bundle is loaded. Index changes from the view are applied through
 * RoomDesignApplyer, whose EventPropWasSet fills m_props with the asset last applied for each
 * category. Opening the shop hides the room and the view, and the shop's close callback shows them
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;
using System.Collections.Generic;
using System;

public class RoomDesignerPanel : MonoBehaviour
{
	[SerializeField]
	private GameObject m_room;

	[SerializeField]
	private Button m_shopButton;

	[SerializeField]
	private RoomDesignApplyer m_applyer;

	[SerializeField]
	private RoomDesignerView m_designerView;

	private readonly Dictionary<RoomPropCategory, RoomPropInfo> m_props = new Dictionary<RoomPropCategory, RoomPropInfo>();

	protected void Awake()
	{
		m_shopButton.onClick.AddListener(OnShopButtonClicked);
		m_applyer.EventRoomBundleLoaded += OnRoomBundleLoaded;
		m_applyer.EventPropWasSet += OnRoomPropApplyed;

		m_designerView.gameObject.SetActive(false);
		m_designerView.EventClosed += OnDesignerViewClosed;
		m_designerView.EventCategoryIndexChanged += OnCategoryIndexChanged;
	}

	protected void OnDestroy()
	{
		m_designerView.EventCategoryIndexChanged -= OnCategoryIndexChanged;
		m_designerView.EventClosed -= OnDesignerViewClosed;

		m_applyer.EventPropWasSet -= OnRoomPropApplyed;
		m_applyer.EventRoomBundleLoaded -= OnRoomBundleLoaded;
		m_shopButton.onClick.RemoveListener(OnShopButtonClicked);
	}

	protected void Reset()
	{
		m_room = null;
		m_shopButton = null;
		m_applyer = null;
		m_designerView = null;
	}

    private void OnShopButtonClicked()
    {
		m_room.SetActive(false);
		m_designerView.gameObject.SetActive(false);
		WindowController.runtime.ShowWindow(WindowName.ShopPanel);
		WindowController.runtime.SubscrideOnWindowClose(WindowName.ShopPanel, OnShopClosed);
    }

    private void OnShopClosed()
    {
		m_designerView.gameObject.SetActive(true);
		m_room.SetActive(true);
    }

	private void OnRoomBundleLoaded()
	{
		m_designerView.gameObject.SetActive(true);
	}

	private void OnDesignerViewClosed()
	{
		LoadManager.LoadFirstLevel(15);
	}

	/// <summary>
	/// Nothing happens when the category already shows that index; otherwise the previous asset for
	/// the category is unloaded before the new one is applied and recorded.
	/// </summary>
	private void OnCategoryIndexChanged(RoomPropCategory category, int index)
	{
		RoomPropInfo currentPropInfo = null;
		if( m_props.TryGetValue(category, out currentPropInfo) )
		{
			if( currentPropInfo.Index == index )
			{
				return;
			}

			Resources.UnloadAsset(currentPropInfo);
		}

		m_applyer.ApplyRoomProp(category, index);
	}

	/// <summary>
	/// Also receives the props applied on the initial load, so the first change can unload them.
	/// </summary>
	private void OnRoomPropApplyed(RoomPropCategory category, RoomPropInfo propInfo)
	{
		m_props[category] = propInfo;
	}
}
