/*
 * Loads textures, Spine skeleton data, particle prefabs, audio clips, videos and sprite atlases.
 * It builds each path from a category prefix and an id, then either starts the load at once or
 * queues it for a later batch. Each public Load method wraps its AssetbundleLoader call in an
 * action and hands it to ExecuteAction, which decides whether to run, queue or drop it based on
 * bundle existence and the preload flag. Preload drains the queue through NextQueue, and each load
 * callback applies the asset to its target, runs the caller's action and reports to CheckProgress.
 * When the counted callbacks reach the batch total, CheckDownload waits for the loader to go idle,
 * closes the loading panel and runs the stored completion action once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Events;
using UnityEngine.U2D;
using ElneRo;
using Spine.Unity;

public class AssetBundleManager : MonoBehaviourSingleton<AssetBundleManager>
{
    Dictionary<string, AudioClip> m_EffectDict = new Dictionary<string, AudioClip>();
    Queue<CLASS.QueueInfo> m_QueueInfo = new Queue<CLASS.QueueInfo>();
    CLASS.QueueInfo m_CurrentQueueInfo;
    UnityAction m_Action;
    List<GameObject> m_EffectObjList = new List<GameObject>();
    /// <summary>
    /// Keyed by the full relative path, e.g. "Character/101/head.png". Every loader except
    /// particle, sound, voice and atlas checks it first, and on a hit applies the stored object
    /// directly without calling the loader or counting toward preload progress.
    /// </summary>
    Dictionary<string, object> m_TempDict = new Dictionary<string, object>();
    /// <summary>
    /// Progress counters for one preload batch. m_TotalLoadCount is fixed from the queue size when
    /// Preload starts, and m_LoadCount rises by one per load callback while m_IsPreLoad is true.
    /// </summary>
    float m_LoadCount = 0;
    float m_TotalLoadCount = 0;
    /// <summary>
    /// True from a Preload call with a non-empty queue until CheckProgress sees the count reach the
    /// total; callbacks are counted only while it is set.
    /// </summary>
    bool m_IsPreLoad = false;
    bool m_IsLoading = false;
    bool m_IsShowingLoading = false;
    /// <summary>
    /// Category prefixes joined with an id and file name to form bundle-relative paths;
    /// ExecuteAction prepends "Assets/AssetBundles/" before checking existence.
    /// </summary>
    const string CHARACTER = "Character/";
    const string GUARDIAN = "Guardian/";
    const string BACKGROUND = "Background/";
    const string BGM = "BGM/";
    const string SOUND = "Sound/";
    const string SPINE = "Spine/";
    const string EFFECT = "Effect/";
    const string UI = "UI/";
    const string VIDEO = "Video/";
    const string ATLAS = "Atlas/";
    const string VOICE = "Voice/";

    /// <summary>
    /// Exposed as floats, so a caller dividing them gets a fractional ratio without casting, e.g. 3
    /// / 4 = 0.75.
    /// </summary>
    public float CurrentDownloadCount { get { return m_LoadCount; } }
    public float TotalDownloadCount { get { return m_TotalLoadCount; } }
    /// <summary>
    /// Assigned only by LoadAtlas: true from the start of an atlas load until its callback arrives.
    /// </summary>
    public bool IsLoading { get { return m_IsLoading; } }

    /// <summary>
    /// Runs every action queued by earlier Load calls and invokes action once their callbacks have
    /// reported through CheckProgress. With an empty queue, action runs before this method returns
    /// and no loading panel appears.
    /// </summary>
    public void Preload (UnityAction action ,bool shouldShowLoading = true)
    {
        m_IsShowingLoading = shouldShowLoading;
        m_Action = action;
        m_LoadCount = 0;
        // Snapshot of the queue size; e.g. three queued loads give a total of 3, and the batch
        // ends on the third counted callback.
        m_TotalLoadCount = m_QueueInfo.Count;
        m_IsPreLoad = m_QueueInfo.Count > 0;

        if (m_QueueInfo.Count > 0)
        {
            // The panel is not shown when EventAssetManager already reports loading, yet
            // CheckDownload closes the Loading panel at the end in every case.
            if(shouldShowLoading && !EventAssetManager.Instance.IsLoading)
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Loading);

            // NextQueue only starts the loads; completion is detected later by CheckProgress,
            // which is why m_Action is stored before this call.
            NextQueue();
        }
        else
        {
            if(m_Action != null)
            {
                m_Action();
                // Cleared so the same completion action cannot be run a second time by
                // CheckDownload.
                m_Action = null;
            }
        }
    }

    /// <summary>
    /// Overload with the parameters in the other order; the first flag is forwarded as
    /// shouldShowLoading.
    /// </summary>
    public void Preload(bool croutine, UnityAction onFinished) { Preload(onFinished, croutine); }

    #region LOAD

    /// <summary>
    /// Loads Character/{id}/character.png into target. A null target, or checkBaseAsset set, makes
    /// the request a preload candidate: it is queued when the bundle does not exist instead of
    /// being loaded now.
    /// </summary>
    public void LoadCharacter(string id, RawImage target = null, bool checkBaseAsset = false, UnityAction targetAction = null)
    {
        string path = CHARACTER + id + "/character.png";
        if(m_TempDict.ContainsKey(path))
        {
            TextureCallback(m_TempDict[path], target, targetAction);
        }
        else
        {
            // The load is wrapped in an action so ExecuteAction can run it now, queue it for
            // Preload or drop it.
            UnityAction action = new UnityAction(delegate ()
            {
                AssetbundleLoader.getInstance.Load(path, delegate(Object obj)
                {
                    TextureCallback(obj, target, targetAction);
                    // Counted after targetAction has run, so the per-asset callback executes
                    // before any batch completion this call triggers.
                    CheckProgress();
                });
            });
            ExecuteAction(path, action, target, target == null || checkBaseAsset);
        }
    }

    /// <summary>
    /// Same flow as LoadCharacter for Character/{id}/head.png, with isPreload in the role of
    /// checkBaseAsset.
    /// </summary>
    public void LoadCharacterHead(string id, RawImage target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = CHARACTER + id + "/head.png";
        if (m_TempDict.ContainsKey(path))
        {
            TextureCallback(m_TempDict[path], target, targetAction);
        }
        else
        {
            UnityAction action = new UnityAction(delegate ()
            {
                AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
                {
                    TextureCallback(obj, target, targetAction);
                    CheckProgress();
                });
            });
            ExecuteAction(path, action, target, target == null || isPreload);
        }
    }

    /// <summary>
    /// Same flow for Character/{id}/name.png.
    /// </summary>
    public void LoadCharacterName(string id, RawImage target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = CHARACTER + id + "/name.png";
        if (m_TempDict.ContainsKey(path))
        {
            TextureCallback(m_TempDict[path], target, targetAction);
        }
        else
        {
            UnityAction action = new UnityAction(delegate ()
            {
                AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
                {
                    TextureCallback(obj, target, targetAction);
                    CheckProgress();
                });
            });
            ExecuteAction(path, action, target, target == null || isPreload);
        }
    }

    /// <summary>
    /// Same flow for Character/{id}/skill.png.
    /// </summary>
    public void LoadCharacterSkill(string id, RawImage target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = CHARACTER + id + "/skill.png";
        if (m_TempDict.ContainsKey(path))
        {
            TextureCallback(m_TempDict[path], target, targetAction);
        }
        else
        {
            UnityAction action = new UnityAction(delegate ()
            {
                AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
                {
                    TextureCallback(obj, target, targetAction);
                    CheckProgress();
                });
            });
            ExecuteAction(path, action, target, target == null || isPreload);
        }
    }
    
    /// <summary>
    /// Path example: id "101" gives Spine/Character/101/101_SkeletonData.asset; the callback
    /// assigns the SkeletonDataAsset to target.
    /// </summary>
    public void LoadCharacterSpine(string id, SkeletonGraphic target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = SPINE + CHARACTER + id + "/" + id + "_SkeletonData.asset";
        if (m_TempDict.ContainsKey(path))
        {
            SpineCallback(m_TempDict[path], target, targetAction);
        }
        else
        {
            UnityAction action = new UnityAction(delegate ()
            {
                AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
                {
                    SpineCallback(obj, target, targetAction);
                    CheckProgress();
                });
            });
            ExecuteAction(path, action, target, target == null || isPreload);
        }
    }

    /// <summary>
    /// Same texture flow under Guardian/{id}/guardian.png.
    /// </summary>
    public void LoadGuardian(string id, RawImage target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = GUARDIAN + id + "/guardian.png";
        if (m_TempDict.ContainsKey(path))
        {
            TextureCallback(m_TempDict[path], target, targetAction);
        }
        else
        {
            UnityAction action = new UnityAction(delegate ()
            {
                AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
                {
                    TextureCallback(obj, target, targetAction);
                    CheckProgress();
                });
            });
            ExecuteAction(path, action, target, target == null || isPreload);
        }
    }

    public void LoadGuardianName(string id, RawImage target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = GUARDIAN + id + "/name.png";
        if (m_TempDict.ContainsKey(path))
        {
            TextureCallback(m_TempDict[path], target, targetAction);
        }
        else
        {
            UnityAction action = new UnityAction(delegate ()
            {
                AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
                {
                    TextureCallback(obj, target, targetAction);
                    CheckProgress();
                });
            });
            ExecuteAction(path, action, target, target == null || isPreload);
        }
    }

    /// <summary>
    /// Spine data for guardians, e.g. id "7" gives Spine/Guardian/7/7_SkeletonData.asset.
    /// </summary>
    public void LoadGuardianSpine(string id, SkeletonGraphic target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = SPINE + GUARDIAN + id + "/" + id + "_SkeletonData.asset";
        if (m_TempDict.ContainsKey(path))
        {
            SpineCallback(m_TempDict[path], target, targetAction);
        }
        else
        {
            UnityAction action = new UnityAction(delegate ()
            {
                AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
                {
                    SpineCallback(obj, target, targetAction);
                    CheckProgress();
                });
            });
            ExecuteAction(path, action, target, target == null || isPreload);
        }
    }

    /// <summary>
    /// Spine effect data under Spine/Effect/{id}/{id}_SkeletonData.asset, using the same flow as
    /// LoadCharacterSpine.
    /// </summary>
    public void LoadSpineEffect(string id, SkeletonGraphic target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = SPINE + EFFECT + id + "/" + id + "_SkeletonData.asset";
        if (m_TempDict.ContainsKey(path))
        {
            SpineCallback(m_TempDict[path], target, targetAction);
        }
        else
        {
            UnityAction action = new UnityAction(delegate ()
            {
                AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
                {
                    SpineCallback(obj, target, targetAction);
                    CheckProgress();
                });
            });
            ExecuteAction(path, action, target, target == null || isPreload);
        }
    }

    /// <summary>
    /// Instantiates the effect prefab under target with zero local position and rotation and unit
    /// scale. It bypasses m_TempDict, so each call goes through the loader and creates a new copy.
    /// </summary>
    public void LoadParticleEffect(string id, GameObject target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = EFFECT + id + "/" + id + ".prefab";
        UnityAction action = new UnityAction(delegate ()
        {
            AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
            {
                if (target != null)
                {
                    GameObject effect = (GameObject)Object.Instantiate((GameObject)obj);
                    effect.transform.SetParent(target.transform);
                    effect.transform.localPosition = Vector3.zero;
                    effect.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    effect.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    // Each material's shader is replaced with the one Shader.Find returns for the
                    // same name. Names are gathered in a first pass and assigned in a second.
                    // Because sharedMaterials is edited, other renderers using those materials see
                    // the change too.
                    Renderer[] renderers = effect.GetComponentsInChildren<Renderer>();

                    foreach (Renderer r in renderers)
                    {
                        Material[] materials = r.sharedMaterials;
                        string[] shaders = new string[materials.Length];
                        if (materials != null)
                        {
                            for (int i = 0; i < materials.Length; ++i)
                            {
                                if (materials[i] != null)
                                {
                                    shaders[i] = materials[i].shader.name;
                                }
                            }
                            for (int i = 0; i < materials.Length; ++i)
                            {
                                if (materials[i] != null)
                                {
                                    materials[i].shader = Shader.Find(shaders[i]);
                                }
                            }
                        }
                    }
                    // Activated only after the shaders are reassigned, so the effect first renders
                    // with the looked-up shaders.
                    effect.SetActive(true);
                }

                if (targetAction != null)
                    targetAction();

                CheckProgress();
            });
        });
        ExecuteAction(path, action, target, target == null || isPreload);
    }
    #endregion

    #region UI
    /// <summary>
    /// Backgrounds use a flat path, e.g. name "title" gives Background/title.png.
    /// </summary>
    public void LoadBackground(string name, RawImage target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = BACKGROUND + name + ".png";
        if (m_TempDict.ContainsKey(path))
        {
            TextureCallback(m_TempDict[path], target, targetAction);
        }
        else
        {
            UnityAction action = new UnityAction(delegate ()
            {
                AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
                {
                    TextureCallback(obj, target, targetAction);
                    CheckProgress();
                });
            });
            ExecuteAction(path, action, target, target == null || isPreload);
        }
    }

    /// <summary>
    /// UI/{id}.png, with checkBaseAsset acting as the preload flag.
    /// </summary>
    public void LoadUI(string id, RawImage target = null, bool checkBaseAsset = false, UnityAction targetAction = null)
    {
        string path = UI + id + ".png";
        if (m_TempDict.ContainsKey(path))
        {
            TextureCallback(m_TempDict[path], target, targetAction);
        }
        else
        {
            UnityAction action = new UnityAction(delegate ()
            {
                AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
                {
                    TextureCallback(obj, target, targetAction);
                    CheckProgress();
                });
            });
            ExecuteAction(path, action, target, target == null || checkBaseAsset);
        }
    }
    #endregion

    #region BGM & SFX
    /// <summary>
    /// BGM/{id}.mp3. The cached branch still goes through BGMCallback as a coroutine, so
    /// targetAction runs only after the clip's audio data has loaded, not during this call.
    /// </summary>
    public void LoadBGM(string id, AudioSource target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = BGM + id + ".mp3";
        if (m_TempDict.ContainsKey(path))
        {
            StartCoroutine(BGMCallback(m_TempDict[path], target, targetAction));
        }
        else
        {
            UnityAction action = new UnityAction(delegate ()
            {
                AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
                {
                    StartCoroutine(BGMCallback(obj, target, targetAction));
                    CheckProgress();
                });
            });
            ExecuteAction(path, action, target, target == null || isPreload);
        }
    }

    /// <summary>
    /// Sound effects skip m_TempDict and always go through ExecuteAction; AudioCallback waits for
    /// the audio data before assigning the clip.
    /// </summary>
    public void LoadSound(string id, AudioSource target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = SOUND + id + ".mp3";
        UnityAction action = new UnityAction(delegate ()
        {
            AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
            {
                StartCoroutine(AudioCallback(obj, target, targetAction));
                CheckProgress();
            });
        });
        ExecuteAction(path, action, target, target == null || isPreload);
    }
    
    /// <summary>
    /// Voice lines follow the same uncached flow as LoadSound, under Voice/.
    /// </summary>
    public void LoadVoice(string id, AudioSource target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = VOICE + id + ".mp3";
        UnityAction action = new UnityAction(delegate ()
        {
            AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
            {
                StartCoroutine(AudioCallback(obj, target, targetAction));
                CheckProgress();
            });
        });
        ExecuteAction(path, action, target, target == null || isPreload);
    }
    #endregion
    
    #region Other
    /// <summary>
    /// Video/{id}.mp4 is assigned to the VideoPlayer's clip; playback is left to the caller.
    /// </summary>
    public void LoadVideo(string id, VideoPlayer target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = VIDEO + id + ".mp4";
        if (m_TempDict.ContainsKey(path))
        {
            VideoCallback(m_TempDict[path], target, targetAction);
        }
        else
        {
            UnityAction action = new UnityAction(delegate ()
            {
                AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
                {
                    VideoCallback(obj, target, targetAction);
                    CheckProgress();
                });
            });
            ExecuteAction(path, action, target, target == null || isPreload);
        }
    }

    /// <summary>
    /// Here target is a delegate that receives the atlas, not a component; a null delegate still
    /// makes the request a preload candidate.
    /// </summary>
    public void LoadAtlas(string id, System.Action<SpriteAtlas> target = null, bool isPreload = false, UnityAction targetAction = null)
    {
        string path = ATLAS + id + ".spriteatlas";
        UnityAction action = new UnityAction(delegate ()
        {
            // Set only for atlas loads and exposed through IsLoading.
            m_IsLoading = true;
            AssetbundleLoader.getInstance.Load(path, delegate (Object obj)
            {
                m_IsLoading = false;
                AtlasCallback(obj, target, targetAction);
                CheckProgress();
            });
        });
        ExecuteAction(path, action, target, target == null || isPreload);
    }
    #endregion

    #region Commmon
    /// <summary>
    /// Looks up the data record for a full path; an unknown path yields false without calling
    /// AlmeFen.Manager.Exists.
    /// </summary>
    public bool Exists(string path)
    {
        AlmeFen.Data assetbundleData = AlmeFen.Manager.GetData(path);
        if (assetbundleData == null) return false;
        return AlmeFen.Manager.Exists(assetbundleData);
    }

    /// <summary>
    /// Destroy reference to unused object ref in assetbundleSystem
    /// </summary>
    public void UnloadUnusedAsset()
    {
        // Iterates over a copy of the keys because removing entries while enumerating the
        // dictionary itself throws.
        foreach (string key in new List<string>(m_TempDict.Keys))
        {
            if (m_TempDict[key] == null)
                m_TempDict.Remove(key);
        }
    }
    #endregion

    /// <summary>
    /// If the bundle exists, the action runs only when there is a target to fill; a target-less
    /// request for an existing bundle is dropped and never counted. If the bundle does not exist,
    /// preload requests are queued for Preload and the rest run immediately. Example:
    /// LoadCharacter("101") with no target and a missing bundle is queued; the same call with a
    /// RawImage runs at once.
    /// </summary>
    void ExecuteAction(string path, UnityAction action, object target, bool isPreload)
    {
        if (Exists("Assets/AssetBundles/" + path))
        {
            if(target != null)
                action();
        }
        else
        {
            if (isPreload)
            {
                SetQueue(action);
            }
            else
            {
                action();
            }
        }
    }

    /// <summary>
    /// Called from every load callback. Outside a preload batch it does nothing, and during one any
    /// callback counts, including loads started directly. Example: with a total of 3, the third
    /// call makes m_LoadCount 3, clears m_IsPreLoad and starts CheckDownload.
    /// </summary>
    void CheckProgress()
    {
        if (m_IsPreLoad)
        {
            m_LoadCount++;

            if (m_LoadCount >= m_TotalLoadCount)
            {
                m_IsPreLoad = false;
                StartCoroutine(CheckDownload());
            }
        }
    }

    /// <summary>
    /// Casts the loaded object to Texture2D, shows it and activates the target's GameObject; with
    /// no target only targetAction runs.
    /// </summary>
    void TextureCallback (object obj, RawImage target, UnityAction targetAction)
    {
        if (target != null)
        {
            Texture2D t2d = (Texture2D)obj;
            target.texture = t2d;
            target.gameObject.SetActive(true);
        }

        if (targetAction != null)
            targetAction();
    }

    void SpineCallback(object obj, SkeletonGraphic target, UnityAction targetAction)
    {
        if (target != null)
        {
            SkeletonDataAsset spine = (SkeletonDataAsset)obj;
            target.skeletonDataAsset = spine;
        }

        if (targetAction != null)
            targetAction();
    }

    /// <summary>
    /// Requests the clip's audio data and yields until its load state is Loaded before assigning
    /// it, so target.clip is set only to a loaded clip; targetAction runs after that wait.
    /// </summary>
    IEnumerator AudioCallback(object obj, AudioSource target, UnityAction targetAction)
    {
        if (target != null)
        {
            AudioClip clip = (AudioClip)obj;
            clip.LoadAudioData();

            yield return new WaitUntil(delegate ()
            {
                return clip.loadState == AudioDataLoadState.Loaded;
            });

            target.clip = clip;
        }

        if (targetAction != null)
            targetAction();
    }

    /// <summary>
    /// Same steps as AudioCallback, used for background music.
    /// </summary>
    IEnumerator BGMCallback(object obj, AudioSource target, UnityAction targetAction)
    {
        if (target != null)
        {
            AudioClip clip = (AudioClip)obj;
            clip.LoadAudioData();

            yield return new WaitUntil(delegate ()
            {
                return clip.loadState == AudioDataLoadState.Loaded;
            });

            target.clip = clip;
        }

        if (targetAction != null)
            targetAction();
    }

    /// <summary>
    /// Assigns the cast VideoClip without starting playback.
    /// </summary>
    void VideoCallback(object obj, VideoPlayer target, UnityAction targetAction)
    {
        if (target != null)
        {
            VideoClip video = (VideoClip)obj;
            target.clip = video;
        }

        if (targetAction != null)
            targetAction();
    }

    /// <summary>
    /// Hands the cast SpriteAtlas to the caller's delegate instead of assigning it to a component.
    /// </summary>
    void AtlasCallback(object obj, System.Action<SpriteAtlas> target, UnityAction targetAction)
    {
        if (target != null)
        {
            SpriteAtlas atlas = (SpriteAtlas)obj;
            target(atlas);
        }

        if (targetAction != null)
            targetAction();
    }

    /// <summary>
    /// Checks each frame until the loader reports it is no longer downloading, then closes the
    /// Loading panel and runs the stored completion action once.
    /// </summary>
    IEnumerator CheckDownload()
    {
        yield return new WaitUntil(delegate ()
        {
            return !AssetbundleLoader.getInstance.isDownloading();
        });

        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.Loading);

        if(m_Action != null)
        {
            m_Action();
            m_Action = null;
            Debug.Log("Preload Completed");
        }
    }

    /// <summary>
    /// Queued entries carry only the action; the second QueueInfo argument is null.
    /// </summary>
    void SetQueue(UnityAction action)
    {
        m_QueueInfo.Enqueue(new CLASS.QueueInfo(action, null));
    }

    /// <summary>
    /// Dequeues and invokes actions recursively until the queue is empty, so every queued load
    /// starts within one call; the recursion depth equals the queue length.
    /// </summary>
    void NextQueue()
    {
        if (m_QueueInfo.Count <= 0)
            return;

        m_CurrentQueueInfo = m_QueueInfo.Dequeue();
        m_CurrentQueueInfo.action();
        NextQueue();
    }

    /// <summary>
    /// Keeps the manager alive across scene loads, so the queue, cached entries and pending
    /// callbacks survive scene changes.
    /// </summary>
    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
