using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Проверяет права на запись во внешнее хранилище.
/// </summary>
public class ObbPermissionSimulator : MonoBehaviour
{
	/// <summary>
	/// Событие получения разрешения.
	/// </summary>
	public event Action<bool> EventObbPermissionGained;

	/// <summary>
	/// Разрешены ли всегда права.
	/// </summary>
	public bool IsObbPermission
	{
		get
		{
			return m_activity.Call<bool>("IsObbPermission");
		}
	}

	/// <summary>
	/// Не определены ли права.
	/// </summary>
	public bool IsObbPermissionUndefined
	{
		get
		{
			// True only when permission is not granted and the Java side reports it is not
			// undefined; the names read inverted against the result.
			return !IsObbPermission && !m_activity.Call<bool>("IsObbPermissionUndefined");
		}
	}

	/// <summary>
	/// Активность.
	/// </summary>
	private AndroidJavaObject m_activity;

	/// <summary>
	/// Запросить права.
	/// </summary>
	public void AskObbPermission()
	{
		m_activity.Call("AskObbPermission");
	}

	/// <summary>
	/// Инициализировать.
	/// </summary>
	public void TryInit()
	{
		if (m_activity == null)
		{
			// The Java class object is disposed after use; only the activity reference is kept
			// until OnDestroy.
			using (var jc = new AndroidJavaClass("com.norvevan.tmg.DalrerioActivity"))
				m_activity = jc.CallStatic<AndroidJavaObject>("GetInstance");
		}
	}

	/// <summary>
	/// Инициализировать.
	/// </summary>
	protected void Awake()
	{
		TryInit();
	}

	/// <summary>
	/// Освободить ресурсы.
	/// </summary>
	protected void OnDestroy()
	{
		// Throws if TryInit never ran and m_activity is still null.
		m_activity.Dispose();
	}

	/// <summary>
	/// Симулировать выбор.
	/// </summary>
	/// <returns>Корутина.</returns>
	private IEnumerator OnEditorAskObbPermission()
	{
		yield return new WaitForSeconds(3);
		OnObbPermissionsAllowed(string.Empty);
	}

	/// <summary>
	/// При подтверждении прав.
	/// </summary>
	/// <param name="empty">Пустая строка.</param>
	public void OnObbPermissionsAllowed(string empty)
	{
		EventObbPermissionGained.SafeInvoke(true);
	}

	/// <summary>
	/// При отказе в правах.
	/// </summary>
	/// <param name="empty">Пустая строка.</param>
	public void OnObbPermissionsDenied(string empty)
	{
		EventObbPermissionGained.SafeInvoke(false);
	}
}
