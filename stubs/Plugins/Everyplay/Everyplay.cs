// Stand-in for the Everyplay screen-recording SDK: supported and ready; StartRecording/StopRecording raise the
// events; a start clears the previous session and a stop leaves an (empty) clip under
// Application.temporaryCachePath/sessions, whose path is recorded in Everyplay.Recordings.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Everyplay
{
	public delegate void RecordingStartedDelegate();
	public delegate void RecordingStoppedDelegate();
	public delegate void ReadyForRecordingDelegate(bool isReady);

	private static bool s_isRecording;

	private static string SessionsFolder { get { return Path.Combine(Application.temporaryCachePath, "sessions"); } }

	/// <summary>Paths of the clips written by finished recordings.</summary>
	public static readonly List<string> Recordings = new List<string>();

	public static event RecordingStartedDelegate RecordingStarted;
	public static event RecordingStoppedDelegate RecordingStopped;
	public static event ReadyForRecordingDelegate ReadyForRecording;

	public static void Initialize()
	{
		if (ReadyForRecording != null)
		{
			ReadyForRecording(true);
		}
	}

	public static void FaceCamSetAudioOnly(bool audioOnly) { }
	public static bool IsSupported() { return true; }
	public static bool IsReadyForRecording() { return true; }
	public static bool IsRecording() { return s_isRecording; }

	public static void StartRecording()
	{
		if (s_isRecording)
		{
			return;
		}
		s_isRecording = true;
		if (Directory.Exists(SessionsFolder))
		{
			Directory.Delete(SessionsFolder, true);
		}
		if (RecordingStarted != null)
		{
			RecordingStarted();
		}
	}

	public static void StopRecording()
	{
		if (!s_isRecording)
		{
			return;
		}
		s_isRecording = false;
		string folder = Path.Combine(SessionsFolder, Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		string clip = Path.Combine(folder, "screen.mp4");
		File.WriteAllBytes(clip, new byte[0]);
		Recordings.Add(clip);
		if (RecordingStopped != null)
		{
			RecordingStopped();
		}
	}
}
