// Stand-in for the UniShare screenshot-and-share plugin: TakeScreenshot writes a PNG of the screen size under
// Application.persistentDataPath/Screenshots and records the share (its file path) in UniShare.Shares; while the
// shot is taken the UI elements are hidden and the watermark shown (UniShare.Watermarked records whether it was).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UniShare : MonoBehaviour
{
	/// <summary>Files shared so far (one per screenshot).</summary>
	public static readonly List<string> Shares = new List<string>();

	/// <summary>One entry per screenshot: whether a watermark was on it.</summary>
	public static readonly List<bool> Watermarked = new List<bool>();

	private GameObject[] m_uiElements = new GameObject[0];
	private GameObject m_watermark;

	public bool IsBusy { get { return false; } }

	public void SetUiElements(GameObject[] elements, GameObject watermark)
	{
		m_uiElements = elements ?? new GameObject[0];
		m_watermark = watermark;
	}

	public void TakeScreenshot()
	{
		string folder = Path.Combine(Application.persistentDataPath, "Screenshots");
		Directory.CreateDirectory(folder);
		string path = Path.Combine(folder, "screenshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png");
		bool[] shown = Array.ConvertAll(m_uiElements, e => e.activeSelf);
		Array.ForEach(m_uiElements, e => e.SetActive(false));
		if (m_watermark != null) m_watermark.SetActive(true);
		File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
		Watermarked.Add(m_watermark != null && m_watermark.activeInHierarchy);
		if (m_watermark != null) m_watermark.SetActive(false);
		for (int i = 0; i < m_uiElements.Length; i++) m_uiElements[i].SetActive(shown[i]);
		Shares.Add(path);
	}
}
