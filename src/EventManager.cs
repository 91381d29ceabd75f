using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using ElneRo;

/// <summary>
/// Story and tutorial events. Only the part the screens need to go on is here: no story is
/// pending (the Get*StoryID calls give ""), IsPlaying stays false, and CheckEvent/LoadCheckPoint
/// call their callback. Playing a story (story_data / story_script_data on screen) is not written.
/// </summary>
public class EventManager : MonoBehaviourSingleton<EventManager>
{
    /// <summary>
    /// Values are the keys of master story_data.
    /// </summary>
    public enum StoryType
    {
        ForceTutorial,
        LevelTutorial,
        EventTutorial,
        Area,
        Stage,
    }

    bool m_IsPlaying;

    public bool IsPlaying { get { return m_IsPlaying; } }

    public string GetForceStoryID()
    {
        return string.Empty;
    }

    public string GetLevelStoryID(int playerLevel)
    {
        return string.Empty;
    }

    public string GetEventStoryID()
    {
        return string.Empty;
    }

    public string GetStoryID(StoryType type, string id)
    {
        return string.Empty;
    }

    /// <summary>
    /// Plays the story storyId (when there is one), then calls onFinished.
    /// </summary>
    public void CheckEvent(StoryType type, string storyId, UnityAction onFinished)
    {
        if (string.IsNullOrEmpty(storyId))
        {
            if (onFinished != null)
                onFinished();
            return;
        }
        StartCoroutine(CheckEventRoutine(type, storyId, onFinished));
    }

    IEnumerator CheckEventRoutine(StoryType type, string storyId, UnityAction onFinished)
    {
        yield return PlayEvent(type, storyId);
        if (onFinished != null)
            onFinished();
    }

    public IEnumerator PlayEvent(StoryType type, string storyId)
    {
        Debug.LogWarning("EventManager: story playback is not available (" + type + " " + storyId + ")");
        yield break;
    }

    public void LoadCheckPoint(UnityAction onDone)
    {
        if (onDone != null)
            onDone();
    }

    public void RefreshCamera()
    {
    }

    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
