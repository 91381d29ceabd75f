/*
 * Shows one drawn character in the ten-draw result. SetInfo loads the CG, name image and Spine
 * skeleton through AssetBundleManager, fills CV, position and talent from master data, and
 * collects three battle voices. Once the skeleton loads, idle loops on track 0 and PlaySpine
 * schedules an attack five seconds later. OnAnimationComplete then returns to idle and schedules
 * the next attack, so the two alternate until SetInfo runs again or the object is disabled. The CV
 * button plays one of the collected voices, and the info button opens the unit info panel for the
 * current ID.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;
using Spine;
using System.Collections.Generic;
using ElneRo;

/// <summary>
/// 十連
/// </summary>
public class GachaUnit : MonoBehaviour
{
    /// <summary>
    /// 重置
    /// </summary>
    public bool shouldReset;

    /// <summary>
    /// cv button
    /// </summary>
    public GameObject cv_btn;

    /// <summary>
    /// info button
    /// </summary>
    public GameObject unitInfo_btn;

    /// <summary>
    /// name
    /// </summary>
    public RawImage name_rawImage;
    
    /// <summary>
    /// unit
    /// </summary>
    public RawImage unit_rawImage;

    /// <summary>
    /// talent
    /// </summary>
    public Image talent_Image;

    /// <summary>
    /// spine
    /// </summary>
    public SkeletonGraphic spine_Skeleton;

    /// <summary>
    /// cv title
    /// </summary>
    public Text cvTitle_Text;

    /// <summary>
    /// cv value
    /// </summary>
    public Text cvValue_Text;

    /// <summary>
    /// position
    /// </summary>
    public Text type_Text;

    /// <summary>
    /// 角色ID
    /// </summary>
    private string m_ID;

    /// <summary>
    /// DoTween
    /// </summary>
    private Sequence m_Sequence;

    /// <summary>
    /// 語音列表
    /// </summary>
    public List<string> voiceList = new List<string>();

    private void Start()
    {
        // Both buttons share one handler, which tells them apart by the GameObject it receives;
        // assignment replaces any handler already on the listener.
        EventListener.Get(cv_btn).onClick = OnClickFunction;
        EventListener.Get(unitInfo_btn).onClick = OnClickFunction;
    }

    private void OnDisable()
    {
        // Stops the scheduled attack callback so it cannot fire on a hidden unit.
        m_Sequence.Kill();
    }

    /// <summary>
    /// 設定資料
    /// </summary>
    /// <param name="id"></param>
    public void SetInfo(string id)
    {
        voiceList.Clear();
        // Kills the previous character's scheduled attack before the new skeleton loads.
        m_Sequence.Kill();

        // A new ID hides and clears the CG so the previous character is not shown while the new
        // one loads, and sets shouldReset; the same ID keeps the current image and clears the
        // flag.
        if (m_ID != id)
        {
            m_ID = id;

            // 將誓約圖移開重置
            unit_rawImage.gameObject.SetActive(false);
            unit_rawImage.texture = null;

            shouldReset = true;
        }
        else
        {
            shouldReset = false;
        }

        // CG
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(id, unit_rawImage, false, null);

        // ※CV
        cvTitle_Text.text = Localization.GetString("036000091");
        // The cv and position fields of the character record are themselves localization keys.
        cvValue_Text.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_info_data.GetData(m_ID).cv);
        type_Text.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_info_data.GetData(m_ID).position);

        // 天賦
        talent_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(m_ID);

        // ※Spine
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(id, spine_Skeleton, false, () =>
        {
            spine_Skeleton.Initialize(true);
            // Removing before adding keeps one subscription when SetInfo runs more than once; two
            // would call PlaySpine twice per attack.
            spine_Skeleton.AnimationState.Complete -= OnAnimationComplete;
            spine_Skeleton.AnimationState.Complete += OnAnimationComplete;
            spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);

            PlaySpine();
        });

        // 名稱
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(id, name_rawImage, false, () =>
        {
            name_rawImage.SetNativeSize();
        });

        // 語音
        SetVoiceList();
    }

    /// <summary>
    /// 撥放動畫
    /// </summary>
    private void PlaySpine()
    {
        // Reached from OnAnimationComplete, the previous sequence has already run its callback;
        // before a new load, SetInfo has killed it.
        m_Sequence = DOTween.Sequence();

        float delay = 5.0f;
        m_Sequence.AppendInterval(delay).AppendCallback(() =>
        {
            // Attack replaces idle on track 0 without looping, so it completes once and triggers
            // OnAnimationComplete.
            spine_Skeleton.AnimationState.SetAnimation(0, "attack", false);
        });
    }

    /// <summary>
    /// 動畫結束時的呼叫
    /// </summary>
    /// <param name="entry"></param>
    private void OnAnimationComplete(TrackEntry entry)
    {
        // Complete also fires at the end of each idle loop; only attack is handled, so idle
        // completions change nothing.
        switch (entry.Animation.name)
        {
            case "attack":
                spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);

                // 撥放
                PlaySpine();
                break;
        }
    }

    /// <summary>
    /// 設置語音清單
    /// </summary>
    private void SetVoiceList()
    {
        // 親愛度[1～3]
        voiceList.Add(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_intimacy_data.GetData(m_ID).battle_voice_1);
        voiceList.Add(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_intimacy_data.GetData(m_ID).battle_voice_2);
        voiceList.Add(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_intimacy_data.GetData(m_ID).battle_voice_3);
    }

    /// <summary>
    /// 按鈕監聽
    /// </summary>
    /// <param name="btn"></param>
    private void OnClickFunction(GameObject btn)
    {
        if (btn == cv_btn)
        {
            // The integer Random.Range excludes its upper bound, so this picks index 0, 1 or 2 of
            // the three voices added by SetVoiceList.
            string id = voiceList[UnityEngine.Random.Range(0, 3)];
            MonoBehaviourSingleton<AudioManager>.Instance.PlayVoice(id);
        }
        else if (btn == unitInfo_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The current character ID is handed to the unit info panel before it is shown.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main, m_ID);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitInfo);
        }
    }
}
