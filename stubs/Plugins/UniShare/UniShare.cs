// Stand-in for the UniShare screenshot-and-share plugin: TakeScreenshot writes a PNG of the screen size under
// Application.persistentDataPath/Screenshots and records the share (its file path) in UniShare.Shares.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UniShare : MonoBehaviour
{
	/// <summary>Files shared so far (one per screenshot).</summary>
	public static readonly List<string> Shares = new List<string>();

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
		File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
		Shares.Add(path);
	}
}
