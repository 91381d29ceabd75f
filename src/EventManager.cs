using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using ElneRo;

/// <summary>
/// Story and tutorial events: the stories of master story_data (by StoryType, then story id) that the
/// player has not seen yet, played line by line from story_script_data on the story view. The seen
/// stories come from the server (Story_List) and go back to it when a story ends (Story_Check_Point).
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

    const string VIEW_PATH = "UI/Story/Story_Main";

    bool m_IsPlaying;
    HashSet<string> m_SeenStoryIds = new HashSet<string>();

    public bool IsPlaying { get { return m_IsPlaying; } }

    public string GetForceStoryID()
    {
        return GetUnseenStoryID(StoryType.ForceTutorial, story => true);
    }

    /// <summary>
    /// A level tutorial plays once the player's level reaches its type_para_1.
    /// </summary>
    public string GetLevelStoryID(int playerLevel)
    {
        return GetUnseenStoryID(StoryType.LevelTutorial, story =>
        {
            int level;
            int.TryParse(story.type_para_1, out level);
            return level <= playerLevel;
        });
    }

    public string GetEventStoryID()
    {
        return GetUnseenStoryID(StoryType.EventTutorial, story => true);
    }

    /// <summary>
    /// An area or stage story plays for the area or stage id in its type_para_1.
    /// </summary>
    public string GetStoryID(StoryType type, string id)
    {
        return GetUnseenStoryID(type, story => story.type_para_1 == id);
    }

    /// <summary>
    /// The unseen story of type that matches, the lowest priority first; "" when there is none.
    /// </summary>
    string GetUnseenStoryID(StoryType type, System.Func<APIClass.Master_Data.Story_Data.Story, bool> matches)
    {
        string found = string.Empty;
        int priority = int.MaxValue;
        ApiGenerator.Dict<APIClass.Master_Data.Story_Data> storyData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().story_data;
        if (!storyData.ContainsKey(((int)type).ToString()))
            return found;
        foreach (KeyValuePair<string, object> item in storyData.GetData(((int)type).ToString()).story.data_Dict)
        {
            APIClass.Master_Data.Story_Data.Story story = (APIClass.Master_Data.Story_Data.Story)item.Value;
            if (!m_SeenStoryIds.Contains(item.Key) && story.priority < priority && matches(story))
            {
                found = item.Key;
                priority = story.priority;
            }
        }
        return found;
    }

    /// <summary>
    /// Plays the story storyId (when there is one), marks it seen on the server, then calls onFinished.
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
        m_SeenStoryIds.Add(storyId);
        MonoBehaviourSingleton<GameAPI>.Instance.Story_Check_Point(new string[] { storyId }, (isSuccess, errorCode, userData) =>
        {
            if (onFinished != null)
                onFinished();
        });
    }

    /// <summary>
    /// Shows the story's lines one by one on the story view: a text line (speaker and text) waits for a
    /// tap on the view, or on its touch_target where it names one that is shown; a video line plays to its end.
    /// </summary>
    public IEnumerator PlayEvent(StoryType type, string storyId)
    {
        m_IsPlaying = true;
        APIClass.Master_Data master = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data();
        GameObject prefab = Resources.Load(VIEW_PATH) as GameObject;
        GameObject view = Instantiate(prefab);
        view.name = prefab.name;
        view.transform.SetParent(transform, false);
        Text speaker = Utility.GetComponent<Text>(view, "speaker_Text");
        Text message = Utility.GetComponent<Text>(view, "message_Text");

        foreach (string scriptId in master.story_data.GetData(((int)type).ToString()).story.GetData(storyId).script)
        {
            APIClass.Master_Data.Story_Script_Data line = master.story_script_data.GetData(scriptId);
            if (Utility.StringCheck(line.bgm))
                MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth(line.bgm, true);
            if (Utility.StringCheck(line.sound))
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(line.sound);
            if (Utility.StringCheck(line.story_bg_filename))
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground(line.story_bg_filename, Utility.GetComponent<RawImage>(view, "bg_RawImage"));

            if (line.script_type == 2)
            {
                speaker.text = string.Empty;
                message.text = string.Empty;
                VideoPlayer video = Utility.GetComponent<VideoPlayer>(view, "video_Obj");
                bool loaded = false;
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadVideo(line.video_filename, video, false, () => loaded = true);
                yield return new WaitUntil(() => loaded);
                video.Play();
                yield return new WaitWhile(() => video.isPlaying);
            }
            else
            {
                speaker.text = Localization.GetString(line.speaker_name);
                message.text = Localization.GetString(line.text);
                GameObject target = Utility.StringCheck(line.touch_target) ? GameObject.Find(line.touch_target) : view;
                yield return WaitForTap(target != null ? target : view);
            }
        }

        Destroy(view);
        m_IsPlaying = false;
    }

    IEnumerator WaitForTap(GameObject target)
    {
        bool tapped = false;
        EventListener.VoidDelegate onTap = go => tapped = true;
        EventListener listener = EventListener.Get(target);
        listener.onClick += onTap;
        yield return new WaitUntil(() => tapped);
        listener.onClick -= onTap;
    }

    /// <summary>
    /// Reads the stories the player has seen from the server, then calls onDone.
    /// </summary>
    public void LoadCheckPoint(UnityAction onDone)
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Story_List((isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
                m_SeenStoryIds = new HashSet<string>(MonoBehaviourSingleton<GameAPI>.Instance.GetStory_List().story_list);
            if (onDone != null)
                onDone();
        });
    }

    public void RefreshCamera()
    {
    }

    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
