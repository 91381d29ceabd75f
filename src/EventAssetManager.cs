/*
 * Loads images, Spine skeleton data, particle prefabs, audio, video and sprite atlases from asset
 * bundle paths made of a category prefix plus an id, and applies each result to an optional
 * target. Most Load methods first look up the path in m_TempDict and apply a stored object at
 * once. Otherwise they wrap the bundle load in an action and pass it to ExecuteAction, which runs
 * it now, skips it, or queues it. Preload later drains that queue, counts completions through
 * CheckProgress and calls its own callback one frame after the last counted load finishes. Loads
 * meant for preloading must therefore be requested before Preload is called.
 */
using AlmeFen;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.U2D;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// 이벤트 로딩 관리자
/// </summary>
public class EventAssetManager : ElneRo.MonoBehaviourSingleton<EventAssetManager>
{
	#region Definition
	/// <summary>
	/// Category prefixes for bundle paths; a Load method appends an id and file name, e.g.
	/// LoadCharacter("12") reads Character/12/character.png.
	/// </summary>
	private const string CHARACTER = "Character/";
	private const string GUARDIAN = "Guardian/";
	private const string BACKGROUND = "Background/";
	private const string BGM = "BGM/";
	private const string SOUND = "Sound/";
	private const string SPINE = "Spine/";
	private const string EFFECT = "Effect/";
	private const string UI = "UI/";
	private const string VIDEO = "Video/";
	private const string ATLAS = "Atlas/";
	private const string VOICE = "Voice/";
	#endregion

	#region Variable
	#region Private
	/// <summary>
	/// Last entry taken from the queue by NextQueue, overwritten on each dequeue.
	/// </summary>
	private CLASS.QueueInfo m_CurrentQueueInfo;
	/// <summary>
	/// Deferred load actions waiting for Preload, filled by SetQueue from ExecuteAction.
	/// </summary>
	private Queue<CLASS.QueueInfo> m_QueueInfo = new Queue<CLASS.QueueInfo>();
	private List<GameObject> m_EffectObjList = new List<GameObject>();
	/// <summary>
	/// Completion callback of the running Preload; it is set to null once invoked, so it runs at
	/// most once per Preload.
	/// </summary>
	private UnityAction m_Action;

	/// <summary>
	/// Objects looked up by full bundle path before loading; a hit is applied at once, with no
	/// queueing and no progress count. UnloadUnusedAsset drops null entries.
	/// </summary>
	private Dictionary<string, object> m_TempDict = new Dictionary<string, object>();

	/// <summary>
	/// Completions counted by CheckProgress during a preload, compared against m_TotalLoadCount,
	/// the queue size captured when Preload starts.
	/// </summary>
	private float m_LoadCount;
	private float m_TotalLoadCount;

	/// <summary>
	/// True from a non-empty Preload until the completion that reaches the total; CheckProgress
	/// counts only while it is set.
	/// </summary>
	private bool m_IsPreLoad;
	/// <summary>
	/// Written only by LoadAtlas actions: true while an atlas load is outstanding.
	/// </summary>
	private bool m_IsLoading;
	private bool m_IsShowingLoading;
	#endregion

	#region Public
	/// <summary>
	/// 다운로드 카운트
	/// </summary>
	public float CurrentDownloadCount => m_LoadCount;
	/// <summary>
	/// 총 다운로드 카운트
	/// </summary>
	public float TotalDownloadCount => m_TotalLoadCount;
	/// <summary>
	/// 로딩 중일 경우 True
	/// </summary>
	public bool IsLoading => m_IsLoading;
	#endregion
	#endregion

	#region Method
	#region Private
	/// <summary>
	/// 리소스 사전 다운로드
	/// </summary>
	/// <param name="action">완료 후 콜백</param>
	/// <param name="shouldShowLoading">로딩 표시 여부</param>
	public void Preload(UnityAction action, bool shouldShowLoading = true)
	{
		m_IsShowingLoading = shouldShowLoading;
		m_Action = action;
		m_LoadCount = 0;
		// The total is fixed here, so actions queued after this call are not counted and wait for
		// the next Preload.
		m_TotalLoadCount = m_QueueInfo.Count;
		// Set before draining the queue so completions that arrive while NextQueue is still
		// running are counted.
		m_IsPreLoad = m_QueueInfo.Count > 0;

		if (m_QueueInfo.Count > 0)
		{
			if (shouldShowLoading)
			{
			}

			// Starts every queued load; the callback is reached later through CheckProgress, not
			// here.
			NextQueue();
		}
		else
		{
			// With nothing queued, the callback runs synchronously, before Preload returns.
			m_Action?.Invoke();
			m_Action = null;
		}
	}

	/// <summary>
	/// 캐릭터 로딩
	/// </summary>
	/// <param name="target">사용 할 타겟</param>
	/// <param name="id">캐릭터 ID</param>
	public void LoadCharacter(string id, RawImage target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		// Id "12" gives Character/12/character.png, which is the m_TempDict key and, behind
		// Assets/AssetBundles/, the path given to Exists.
		var path = CHARACTER + id + "/character.png";

		// A stored entry is applied immediately; this branch skips ExecuteAction and
		// CheckProgress, so it never adds to preload progress.
		if(m_TempDict.ContainsKey(path))
		{
			TextureCallback(m_TempDict[path], target, targetAction);
		}
		else
		{
			// The load is wrapped so ExecuteAction can run it now or hold it in the queue for
			// Preload.
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, (obj) =>
				{
					TextureCallback(obj, target, targetAction);
					// Runs after the texture is applied; it adds to m_LoadCount only while a
					// preload is active.
					CheckProgress();
				});
			});

			// A null target forces the preload flag: with nothing to apply the result to, a
			// missing asset is queued instead of loaded now.
			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// 캐릭터 얼굴 로딩
	/// </summary>
	/// <param name="target">사용 할 타겟</param>
	/// <param name="id">캐릭터 ID</param>
	public void LoadCharacterHead(string id, RawImage target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		// Same flow as LoadCharacter, reading head.png from the character's folder.
		var path = CHARACTER + id + "/head.png";

		if(m_TempDict.ContainsKey(path))
		{
			TextureCallback(m_TempDict[path], target, targetAction);
		}
		else
		{
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, (obj) =>
				{
					TextureCallback(obj, target, targetAction);
					CheckProgress();
				});
			});

			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// 캐릭터 이름 로딩
	/// </summary>
	/// <param name="target">사용 할 타겟</param>
	/// <param name="id">캐릭터 ID</param>
	public void LoadCharacterName(string id, RawImage target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		var path = CHARACTER + id + "/name.png";

		if(m_TempDict.ContainsKey(path))
		{
			TextureCallback(m_TempDict[path], target, targetAction);
		}
		else
		{
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, (obj) =>
				{
					TextureCallback(obj, target, targetAction);
					CheckProgress();
				});
			});
			
			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// 캐릭터 스킬 로딩
	/// </summary>
	/// <param name="target">사용 할 타겟</param>
	/// <param name="id">캐릭터 ID</param>
	public void LoadCharacterSkill(string id, RawImage target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		var path = CHARACTER + id + "/skill.png";

		if(m_TempDict.ContainsKey(path))
		{
			TextureCallback(m_TempDict[path], target, targetAction);
		}
		else
		{
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, (obj) =>
				{
					TextureCallback(obj, target, targetAction);
					CheckProgress();
				});
			});

			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// 캐릭터 스파인 로딩
	/// </summary>
	/// <param name="target">SkeletonGraphic</param>
	/// <param name="id">캐릭터 ID</param>
	public void LoadCharacterSpine(string id, SkeletonGraphic target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		// The id is both folder and file prefix, e.g. id "7" gives
		// Spine/Character/7/7_SkeletonData.asset.
		var path = SPINE + "Character/" + id + "/" + id + "_SkeletonData.asset";

		if(m_TempDict.ContainsKey(path))
		{
			SpineCallback(m_TempDict[path], target, targetAction);
		}
		else
		{
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, (obj) =>
				{
					SpineCallback(obj, target, targetAction);
					CheckProgress();
				});
			});

			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// 가디언 로딩
	/// </summary>
	/// <param name="target">사용 할 타겟</param>
	/// <param name="id">가디언 ID</param>
	public void LoadGuardian(string id, RawImage target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		var path = GUARDIAN + id + "/guardian.png";

		if(m_TempDict.ContainsKey(path))
		{
			TextureCallback(m_TempDict[path], target, targetAction);
		}
		else
		{
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, (obj) =>
				{
					TextureCallback(obj, target, targetAction);
					CheckProgress();
				});
			});

			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// 가디언 이름 로딩
	/// </summary>
	/// <param name="target">사용 할 타겟</param>
	/// <param name="id">가디언 ID</param>
	public void LoadGuardianName(string id, RawImage target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		var path = GUARDIAN + id + "/name.png";

		if(m_TempDict.ContainsKey(path))
		{
			TextureCallback(m_TempDict[path], target, targetAction);
		}
		else
		{
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, (obj) =>
				{
					TextureCallback(obj, target, targetAction);
					CheckProgress();
				});
			});

			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// 가디언 스파인 로딩
	/// </summary>
	/// <param name="target">SkeletonGraphic</param>
	/// <param name="id">가디언 ID</param>
	public void LoadGuardianSpine(string id, SkeletonGraphic target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		// Same layout as LoadCharacterSpine under the Guardian subfolder.
		var path = SPINE + "Guardian/" + id + "/" + id + "_SkeletonData.asset";

		if(m_TempDict.ContainsKey(path))
		{
			SpineCallback(m_TempDict[path], target, targetAction);
		}
		else
		{
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, (obj) =>
				{
					SpineCallback(obj, target, targetAction);
					CheckProgress();
				});
			});

			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// 이펙트 스파인 로딩
	/// </summary>
	/// <param name="target">SkeletonGraphic</param>
	/// <param name="id">이펙트 ID</param>
	public void LoadSpineEffect(string id, SkeletonGraphic target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		// Same layout as LoadCharacterSpine under the Effect subfolder.
		var path = SPINE + "Effect/" + id + "/" + id + "_SkeletonData.asset";

		if(m_TempDict.ContainsKey(path))
		{
			SpineCallback(m_TempDict[path], target, targetAction);
		}
		else
		{
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, (obj) =>
				{
					SpineCallback(obj, target, targetAction);
					CheckProgress();
				});
			});

			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// 이펙트 로딩
	/// </summary>
	/// <param name="target">부모 오브젝트</param>
	/// <param name="isPreload">사전 다운로드 여부</param>
	/// <param name="targetAction">완료 후 콜백</param>
	public void LoadParticleEffect(string id, GameObject target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		// Unlike most loaders there is no m_TempDict lookup, so each run of the action
		// instantiates a fresh copy of the prefab.
		var path = EFFECT + id + "/" + id + ".prefab";
		UnityAction action = new UnityAction(() =>
		{
			AssetbundleLoader.getInstance.Load(path, (obj) =>
			{
				if (target != null)
				{
					// Placed under target with zero local position and rotation and unit scale, so
					// the effect sits on the parent's origin.
					var effect = Instantiate((GameObject)obj);
					effect.transform.SetParent(target.transform);
					effect.transform.localPosition = Vector3.zero;
					effect.transform.localRotation = Quaternion.Euler(Vector3.zero);
					effect.transform.localScale = new Vector3(1, 1, 1);

					var renderers = effect.GetComponentsInChildren<Renderer>();
					for (int i = 0; i < renderers.Length; ++i)
					{
					    // sharedMaterials are the material assets themselves, so the shader swap
					    // below affects every renderer using them.
					    var materials = renderers[i].sharedMaterials;
					    var shaderName = new string[materials.Length];

					    if (materials != null)
					    {
					        for (int j = 0; j < materials.Length; ++j)
					        {
					            if (materials[j] != null)
					            {
					                // Names are collected in one pass, then each shader is
					                // replaced by what Shader.Find returns for that name in the
					                // running player.
					                shaderName[j] = materials[j].shader.name;
					            }
					        }
                        
					        for (int j = 0; j < materials.Length; ++j)
					        {
					            if (materials[j] != null)
					            {
					                materials[j].shader = Shader.Find(shaderName[j]);
					            }
					        }
					    }
					}

					// Activated only after the shaders have been reassigned.
					effect.SetActive(true);
				}

				// Called whether or not an effect was created; with a null target the loaded
				// prefab is not used here.
				targetAction?.Invoke();
				CheckProgress();
			});
		});

		ExecuteAction(path, action, target, target == null || isPreload);
	}

	/// <summary>
	/// 배경 로딩
	/// </summary>
	/// <param name="name">이름</param>
	/// <param name="target">사용 할 타겟</param>
	public void LoadBackground(string name, RawImage target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		// Uses name directly as the file stem, with no per-id folder.
		var path = BACKGROUND + name + ".png";

		if(m_TempDict.ContainsKey(path))
		{
			TextureCallback(m_TempDict[path], target, targetAction);
		}
		else
		{
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, obj =>
				{
					TextureCallback(obj, target, targetAction);
					CheckProgress();
				});
			});

			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// UI 로딩
	/// </summary>
	/// <param name="target">사용 할 타겟</param>
	/// <param name="id">UI ID</param>
	public void LoadUI(string id, RawImage target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		var path = UI + id + ".png";

		if(m_TempDict.ContainsKey(path))
		{
			TextureCallback(m_TempDict[path], target, targetAction);
		}
		else
		{
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, (obj) =>
				{
					TextureCallback(obj, target, targetAction);
					CheckProgress();
				});
			});

			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// BGM 로딩
	/// </summary>
	/// <param name="target">사용 할 타겟</param>
	/// <param name="id">ID</param>
	public void LoadBGM(string id, AudioSource target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		// Stored or loaded, the clip goes through the BGMCallback coroutine, so targetAction runs
		// only once its audio data has loaded.
		var path = BGM + id + ".mp3";

		if(m_TempDict.ContainsKey(path))
		{
			StartCoroutine(BGMCallback(m_TempDict[path], target, targetAction));
		}
		else
		{
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, (obj) =>
				{
					StartCoroutine(BGMCallback(obj, target, targetAction));
					// Counted as soon as the coroutine starts, before the clip data has finished
					// loading.
					CheckProgress();
				});
			});

			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// SOUND 로딩
	/// </summary>
	/// <param name="target">사용 할 타겟</param>
	/// <param name="id">ID</param>
	public void LoadSound(string id, AudioSource target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		var path = SOUND + id + ".mp3";

		if(m_TempDict.ContainsKey(path))
		{
			AudioCallback(m_TempDict[path], target, targetAction);
		}
		else
		{
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, (obj) =>
				{
					AudioCallback(obj, target, targetAction);
					CheckProgress();
				});
			});

			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// 음성 로딩
	/// </summary>
	/// <param name="target">사용 할 타겟</param>
	/// <param name="id">ID</param>
	public void LoadVoice(string id, AudioSource target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		var path = VOICE + id + ".mp3";

		if(m_TempDict.ContainsKey(path))
		{
			AudioCallback(m_TempDict[path], target, targetAction);
		}
		else
		{
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, (obj) =>
				{
					AudioCallback(obj, target, targetAction);
					CheckProgress();
				});
			});

			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// 비디오 로딩
	/// </summary>
	/// <param name="target">사용 할 타겟</param>
	/// <param name="id">ID</param>
	public void LoadVideo(string id, VideoPlayer target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		var path = VIDEO + id + ".mp4";

		if(m_TempDict.ContainsKey(path))
		{
			VideoCallback(m_TempDict[path], target, targetAction);
		}
		else
		{
			var action = new UnityAction(() =>
			{
				AssetbundleLoader.getInstance.Load(path, (obj) =>
				{
					VideoCallback(obj, target, targetAction);
					CheckProgress();
				});
			});

			ExecuteAction(path, action, target, target == null || isPreload);
		}
	}

	/// <summary>
	/// Atlas 로딩
	/// </summary>
	/// <param name="target">사용 할 타겟</param>
	/// <param name="id">Atlas ID</param>
	public void LoadAtlas(string id, System.Action<SpriteAtlas> target = null, bool isPreload = false, UnityAction targetAction = null)
	{
		// No m_TempDict lookup here, and target is a callback that receives the SpriteAtlas, not a
		// component.
		var path = ATLAS + id + ".spriteatlas";

		var action = new UnityAction(() =>
		{
			// Only atlas loads set m_IsLoading; it is cleared when the atlas arrives.
			m_IsLoading = true;
			AssetbundleLoader.getInstance.Load(path, (obj) =>
			{
				// Cleared before the callbacks so code they run sees no atlas load outstanding.
				m_IsLoading = false;
				AtlasCallback(obj, target, targetAction);
				CheckProgress();
			});
		});

		// A null callback means a missing atlas is queued for Preload instead of loaded now.
		ExecuteAction(path, action, target, target == null || isPreload);
	}

	/// <summary>
	/// 에젯펄 이진 파일 존재 확인
	/// </summary>
	/// <param name="path">경로</param>
	public bool Exists(string path)
	{
		// A null record yields false without calling Manager.Exists.
		Data data = Manager.GetData(path);
		return data != null && Manager.Exists(data);
	}

	/// <summary>
	/// null이 된 데이터 삭제
	/// </summary>
	public void UnloadUnusedAsset()
	{
		// Keys are copied first because removing from a Dictionary while enumerating its Keys
		// throws.
		foreach (var key in new List<string>(m_TempDict.Keys))
		{
			if (m_TempDict[key] == null)
			{
				m_TempDict.Remove(key);
			}
		}
	}

	/// <summary>
	/// Queue가 존재하는지에 따라 UnityAction 처리
	/// </summary>
	/// <param name="path">경로</param>
	/// <param name="action">Queue로 보낼 UnityAction</param>
	/// <param name="target">사용 할 타겟</param>
	/// <param name="isPreload">사전 다운로드 여부</param>
	private void ExecuteAction(string path, UnityAction action, object target, bool isPreload)
	{
		// Existence is checked under Assets/AssetBundles/ plus the category path, while the load
		// itself uses the category path alone.
		var isExists = Exists("Assets/AssetBundles/" + path);

		// Cases: present with target runs now; present without target does nothing; missing with
		// isPreload is queued; missing with target and no preload runs now.
		if(isExists)
		{
			if(target != null)
			{
				action.Invoke();
			}
		}
		else if(isPreload)
		{
			// Queued actions run when Preload is next called.
			SetQueue(action);
		}
		else
		{
			action.Invoke();
		}
	}

	/// <summary>
	/// 진행 상황 Check
	/// </summary>
	private void CheckProgress()
	{
		if(m_IsPreLoad)
		{
			// E.g. with three queued loads, the third completion makes 3 >= 3, clearing the flag
			// and scheduling the callback; any load finishing while the flag is set counts, queued
			// or not.
			m_LoadCount += 1;

			if(m_LoadCount >= m_TotalLoadCount)
			{
				m_IsPreLoad = false;
				// The callback is deferred through CheckDownload, not invoked inside the last
				// load's callback.
				StartCoroutine(CheckDownload());
			}
		}
	}

	/// <summary>
	/// 텍스쳐 콜백
	/// </summary>
	/// <param name="obj">데이터</param>
	/// <param name="target">Image</param>
	private void TextureCallback(object obj, RawImage target, UnityAction targetAction)
	{
		if(target!=null)
		{
			// The cast requires a Texture2D; the target is activated after its texture is set.
			var texture = (Texture2D)obj;
			target.texture     = texture;
			target.gameObject.SetActive(true);
		}
		
		// targetAction runs even with a null target.
		targetAction?.Invoke();
	}
	

	/// <summary>
	/// 스파인 콜백
	/// </summary>
	/// <param name="obj">데이터</param>
	/// <param name="target">SkeletonGraphic</param>
	private void SpineCallback(object obj, SkeletonGraphic target, UnityAction targetAction)
	{
		if(target!=null)
		{
			var skeletonDataAsset = (SkeletonDataAsset)obj;
			target.skeletonDataAsset = skeletonDataAsset;
		}
		
		targetAction?.Invoke();
	}

	/// <summary>
	/// 오디오 콜백
	/// </summary>
	/// <param name="obj">데이터</param>
	/// <param name="target">Audio</param>
	private void AudioCallback(object obj, AudioSource target, UnityAction targetAction)
	{
		if(target!=null)
		{
			var clip = (AudioClip)obj;
			
			// Requests the audio data but, unlike BGMCallback, does not wait for it before
			// assigning the clip.
			clip.LoadAudioData();
			target.clip = clip;
		}
		
		targetAction?.Invoke();
	}

	/// <summary>
	/// BGM 오디오 콜백
	/// </summary>
	/// <param name="obj">데이터</param>
	/// <param name="target">Audio</param>
	IEnumerator BGMCallback(object obj, AudioSource target, UnityAction targetAction)
	{
		if(target!=null)
		{
			var clip = (AudioClip)obj;
			
			clip.LoadAudioData(); 
			// If the clip's data never reaches Loaded, the coroutine keeps waiting and
			// targetAction is never called.
			yield return new WaitUntil(()=>clip.loadState == AudioDataLoadState.Loaded);
			target.clip = clip;
		}
		
		targetAction?.Invoke();
	}

	/// <summary>
	/// 비디오 콜백
	/// </summary>
	/// <param name="obj">데이터</param>
	/// <param name="target">VideoPlayer</param>
	private void VideoCallback(object obj, VideoPlayer target, UnityAction targetAction)
	{
		if(target!=null)
		{
			var clip = (VideoClip)obj;
			target.clip = clip;
		}

		targetAction?.Invoke();
	}
	

	/// <summary>
	/// 아틀라스 콜백
	/// </summary>
	/// <param name="obj">데이터</param>
	/// <param name="target">Action of SpriteAtlas</param>
	private void AtlasCallback(object obj, System.Action<SpriteAtlas> target, UnityAction targetAction)
	{
		if(target!=null)
		{
			var atlas = (SpriteAtlas)obj;
			target?.Invoke(atlas);
		}

		targetAction?.Invoke();
	}

	/// <summary>
	/// 다운로드 확인
	/// </summary>
	private IEnumerator CheckDownload()
	{
		// Waiting one frame lets the last load's callback finish before the Preload callback runs.
		yield return null;

		if (m_Action != null)
		{
			m_Action.Invoke();
			// Set to null so the callback runs once per Preload.
			m_Action = null;
			Debug.Log("Preload Completed");
		}
	}

	/// <summary>
	/// Queue 입력
	/// </summary>
	/// <param name="action">실행 할 Action</param>
	private void SetQueue(UnityAction action)
	{
		m_QueueInfo.Enqueue(new CLASS.QueueInfo(action, null));
	}

	/// <summary>
	/// 다음큐 꺼내기
	/// </summary>
	private void NextQueue()
	{
		// An empty queue ends the recursion.
		if (m_QueueInfo.Count <= 0)
		{
			return;
		}

		m_CurrentQueueInfo = m_QueueInfo.Dequeue();

		m_CurrentQueueInfo.action.Invoke();
		// Recurses once per entry, so the call depth grows with the queue length.
		NextQueue();
	}

	protected override void OnAwake()
	{
		// Keeps the manager, its queue and pending callbacks alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}
	#endregion
	#endregion
}
