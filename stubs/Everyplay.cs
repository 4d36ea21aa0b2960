// Stand-in for the replay recording SDK (Everyplay): keeps the recording's state and metadata and
// logs the sharing dialog. Not the real SDK; nothing is recorded.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
    static bool recording, paused;
    static readonly Dictionary<string, object> metadata = new Dictionary<string, object>();

    public static bool IsSupported() { return true; }
    public static bool IsRecordingSupported() { return true; }
    public static bool IsRecording() { return recording && !paused; }
    public static bool IsPaused() { return recording && paused; }

    public static void StartRecording()
    {
        recording = true;
        paused = false;
        metadata.Clear();
        Debug.Log("Replay: recording");
    }

    public static void PauseRecording() { if (recording) paused = true; }
    public static void ResumeRecording() { paused = false; }

    public static void StopRecording()
    {
        if (recording) Debug.Log("Replay: stopped");
        recording = paused = false;
    }

    public static void SetMetadata(string key, object value) { metadata[key] = value; }

    public static void ShowSharingModal()
    {
        var score = metadata.TryGetValue("score", out var s) ? s : "-";
        Debug.Log("Replay: sharing dialog, score " + score);
    }
}
