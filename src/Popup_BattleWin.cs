/*
 * Plays the battle victory popup. It starts the win music, then builds a layered intro: rotating
 * light rays, a fan of fifteen blades swept out one after another, six randomly picked flowers
 * popping in, and one card per party member whose experience bar fills toward the next level.
 * Every DOTween sequence is made through NewSequence, which records it in m_SequenceList unless a
 * skip is running. The skip button completes all recorded sequences at once, and Reset kills them
 * before a new run. The values stored by SetInfo feed the character cards and the continue button,
 * which opens the stage or cave finish popup.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using ElneRo;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_BattleWin : GamePanel
{
    public GameObject fan_Obj;
    public GameObject light_Obj;
    public GameObject charObj;
    public GameObject skip_Obj;
    public GameObject continueObj;
    public GameObject main_Obj;

    public Transform light_Transform;
    public Transform statusImageTransform;

    /// <summary>
    /// m_CanSkip turns true only inside the 0.5 second delay callback in PopulateFan, so skip
    /// clicks before the intro really starts are ignored. m_IsSkip is true only while Skip runs.
    /// </summary>
    private bool m_CanSkip;
    private bool m_IsSkip;
    private bool m_CanConfirm;

    private const string CHAR_OBJ_NAME = "Popup_BattleWin_Char_Obj";
    private const string FAN_OBJ_NAME = "Popup_BattleWin_Fan_Obj";
    private const string LIGHT_OBJ_NAME = "Popup_BattleWin_Light_Obj";

    private int clearStageTime;

    /// <summary>
    /// Pooled instances spawned for each run. They are returned to the pool under the matching name
    /// constant in Reset and PopulateChar.
    /// </summary>
    private List<GameObject> m_FanObjList = new List<GameObject>();
    private List<GameObject> m_LightObjList = new List<GameObject>();
    private List<GameObject> m_CharObjList = new List<GameObject>();
    /// <summary>
    /// Six distinct flower children picked by RearrangeFlower, animated in list order by
    /// FlowerAnimation.
    /// </summary>
    private List<Transform> m_FlowerTransList = new List<Transform>();

    private List<Sequence> m_SequenceList = new List<Sequence>();

    //記錄角色當下生存狀況
    private Dictionary<string, bool> charLiveMapDic = new Dictionary<string, bool>();
    //記錄三星條件達成狀況
    private int[] threeStarConditionReachedArray = new int[3];

    private void Awake()
    {
        RegisterBtnsEvent();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(skip_Obj).onClick = OnClickFunction;
        EventListener.Get(continueObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// _data[0] is the survival map keyed by unit id string, and _data[1] is the clear time.
    /// _data[2], the star results, is read only for non-cave stages; cave stages keep the default
    /// three-zero array.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        charLiveMapDic = (Dictionary<string, bool>)_data[0];
        clearStageTime = Utility.LoadInt(_data[1], 0);

        ENUM.StageType stageType = (ENUM.StageType)(int)GameAPI.Instance.GetMaster_Data().stage_data.GetData(DataManager.Instance.GetLastEnteredStageInfo().stageId).type;
        switch (stageType)
        {
            case ENUM.StageType.Cave:
                break;
            default:
                threeStarConditionReachedArray = (int[])_data[2];
                break;
        }
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        // Skip is accepted once per run: m_CanSkip is cleared before Skip runs.
        if (clickedObj == skip_Obj)
        {
            if (m_CanSkip)
            {
                m_IsSkip = true;
                m_CanSkip = false;
                Skip();
            }
        }
        else if (clickedObj == continueObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con01");
            continueObj.SetActive(false);

            // The finish popup is chosen by the type of the last entered stage. Only non-cave
            // stages pass the three-star results along with the clear time.
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.BattleWin);
            ENUM.StageType stageType = (ENUM.StageType)(int)GameAPI.Instance.GetMaster_Data().stage_data.GetData(DataManager.Instance.GetLastEnteredStageInfo().stageId).type;
            switch (stageType)
            {
                default:
                    PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.StageFinish, clearStageTime, threeStarConditionReachedArray);
                    PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.StageFinish);
                    break;
                case ENUM.StageType.Cave:
                    PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.CaveFinish, clearStageTime);
                    PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CaveFinish);
                    break;
            }
        }
    }

    private void Skip()
    {
        CompleteSequence();
        m_IsSkip = false;
    }

    /// <summary>
    /// Complete(true) fires each sequence's callbacks, which can start new recursive steps. Because
    /// m_IsSkip is true here, NewSequence does not add those new sequences to the list, which would
    /// otherwise change it during this foreach. CheckSequence completes them at once if they report
    /// playing.
    /// </summary>
    private void CompleteSequence()
    {
        foreach (Sequence seq in m_SequenceList)
        {
            if (seq != null && seq.IsPlaying())
                seq.Complete(true);
        }
        m_SequenceList.Clear();
    }

    /// <summary>
    /// base.In() runs only in the preload callback, so the panel's entry waits until the win music
    /// asset is ready.
    /// </summary>
    public override void In()
    {
        AssetBundleManager.Instance.LoadBGM("win_bgm_Loop", null, false, null);
        AssetBundleManager.Instance.Preload(delegate ()
            {
                AudioManager.Instance.PlayBGMSmooth("win_bgm_Loop", true, false);
                base.In();
            }, true);
    }

    protected override void OnIn()
    {
        //檢查旅商紅點
        DataManager.Instance.CheckShowTravelShopHint();

        PopulateFan();
        PopulateChar();
        RearrangeFlower("Flowers", m_FlowerTransList);
    }

    /// <summary>
    /// Each nonzero id in the active party gets a pooled card. The card stays at scale zero until
    /// its Spine skeleton loads, so it appears only once animated. A unit counts as alive only if
    /// the survival map has its id set to true. A living unit hides Shame_Image and loops idle,
    /// while any other unit shows it and plays idle once.
    /// </summary>
    private void PopulateChar()
    {
        int currentParty = GameAPI.Instance.GetPlayer_Party().use_party;
        PoolManager.Instance.DespawnList(CHAR_OBJ_NAME, m_CharObjList);
        foreach (int monsterId in GameAPI.Instance.GetPlayer_Party().party_data[currentParty.ToString()])
        {
            if (monsterId == 0)
                continue;
            GameObject newObj = PoolManager.Instance.SpawnInList(CHAR_OBJ_NAME, charObj, m_CharObjList);
            newObj.name = monsterId.ToString();
            newObj.SetActive(true);
            newObj.transform.localScale = Vector3.zero;
            APIClass.Player_Unit.Unit_Data unitData = GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(monsterId.ToString());
            if(charLiveMapDic.ContainsKey(monsterId.ToString()) && charLiveMapDic[monsterId.ToString()])
            {
                newObj.transform.Find("Shame_Image").gameObject.SetActive(false);
                AssetBundleManager.Instance.LoadCharacterSpine(monsterId.ToString(),Utility.GetComponent<SkeletonGraphic>(newObj, "Spine_Skeleton"),true, delegate ()
                {
                    Utility.GetComponent<SkeletonGraphic>(newObj, "Spine_Skeleton").Initialize(true);
                    Utility.GetComponent<SkeletonGraphic>(newObj, "Spine_Skeleton").AnimationState.SetAnimation(0, "idle", true);
                    newObj.transform.localScale = Vector3.one;                    
                });
            }
            else
            {
                newObj.transform.Find("Shame_Image").gameObject.SetActive(true);
                AssetBundleManager.Instance.LoadCharacterSpine(monsterId.ToString(), Utility.GetComponent<SkeletonGraphic>(newObj, "Spine_Skeleton"), true, delegate ()
                {
                    Utility.GetComponent<SkeletonGraphic>(newObj, "Spine_Skeleton").Initialize(true);
                    Utility.GetComponent<SkeletonGraphic>(newObj, "Spine_Skeleton").AnimationState.SetAnimation(0, "idle", false);
                    newObj.transform.localScale = Vector3.one;
                });
            }
            // The bar starts from the unit's stored level and experience and adds the stage's
            // team_exp.
            ExpAnimation(newObj, monsterId.ToString(), (int)unitData.lv, (int)unitData.exp, (int)GameAPI.Instance.GetMaster_Data().stage_data.GetData(DataManager.Instance.GetLastEnteredStageInfo().stageId).team_exp);
        }
    }

    /// <summary>
    /// The threshold comes from the char_level_data row for startLv + 1, in the column named by the
    /// character's talent. The fill amount is experience divided by that threshold, so 30 of 120
    /// shows a quarter bar.
    /// </summary>
    private void ExpAnimation(GameObject charObjInstanced, string charId, int startLv, int startExp, int addExp)
    {
        int currentTalent = (int)GameAPI.Instance.GetMaster_Data().character_data.GetData(charId.ToString()).talent;
        int LvUpNeedExp = (int)Utility.GetValue<ObscuredInt>(GameAPI.Instance.GetMaster_Data().char_level_data.GetData((startLv + 1).ToString()), "talent_" + currentTalent);
        Image fillExpImage = Utility.GetComponent<Image>(charObjInstanced, "ExpNode/ExpBar_Sprite");
        int fillImageLength = startExp;
        Sequence seq = NewSequence();
        fillExpImage.fillAmount = ((float)startExp / (float)LvUpNeedExp);
        // Crossing the next level's threshold fills the bar to full, then recurses from zero of
        // the next level with the leftover experience. Example: needing 100, holding 80 and
        // gaining 50 fills to 100, then animates level startLv + 1 with 0 and 30.
        if (addExp + startExp >= LvUpNeedExp)
        {
            seq.Append(DOTween.To(() => fillImageLength, (x) => fillImageLength = x, LvUpNeedExp, 0.25f).SetEase(Ease.OutBack).OnUpdate(() =>
            {
                fillExpImage.fillAmount = (float)fillImageLength / (float)LvUpNeedExp;
            })).AppendCallback(() =>
            {
                ExpAnimation(charObjInstanced, charId, startLv + 1, 0, addExp - (LvUpNeedExp - startExp));
            });
            CheckSequence(seq);
        }
        else
        {
            seq.Append(DOTween.To(() => fillImageLength, (x) => fillImageLength = x, addExp + startExp, 0.5f).SetEase(Ease.OutBack).OnUpdate(() =>
            {
                fillExpImage.fillAmount = (float)fillImageLength / (float)LvUpNeedExp;
            }));
        }
        CheckSequence(seq);
    }

    private void Update()
    {
        // Turns the ray group by 0.5 degrees clockwise per frame, so the spin speed follows the
        // frame rate.
        light_Transform.Rotate(new Vector3(0, 0, -1), 0.5f);
    }

    private void PopulateFan()
    {
        // Reset must run before NewSequence below, because it clears m_SequenceList and would
        // otherwise kill this delay sequence.
        Reset();
        PopulateLight();
        Sequence delaySeq = NewSequence();
        delaySeq.AppendInterval(0.5f).AppendCallback(() =>
        {
            m_CanSkip = true;
            MainAnimation();
            FlowerAnimation(0, m_FlowerTransList);
            FanAnimation(0);
        });
    }

    private void PopulateLight()
    {
        // Twelve rays at 30 degree steps cover the full 360 degrees.
        for (int index = 0; index < 12; index++)
        {
            GameObject newObj = PoolManager.Instance.SpawnInList(LIGHT_OBJ_NAME, light_Obj, m_LightObjList);
            newObj.transform.localPosition = Vector3.zero;
            newObj.transform.localScale = new Vector3(1f, 1f, 1f);
            newObj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, index * 30));
            newObj.SetActive(true);
        }
        light_Transform.SetAlpha(0);
    }

    private void MainAnimation()
    {
        Sequence seq = NewSequence();
        seq.Append(main_Obj.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.5f)).AppendCallback(() =>
        {
        }).Append(main_Obj.transform.DOScale(new Vector3(1, 1f, 1f), 0.25f)
        .SetEase(Ease.OutBack));
        CheckSequence(seq);
    }

    /// <summary>
    /// Blade i ends at 70 - 10*i degrees, so the fifteen blades (i = 0 to 14) sweep from 70 to -70.
    /// Each new blade spawns at the previous blade's angle and rotates 10 degrees onto its own. The
    /// code reads the blade back as m_FanObjList[index], which assumes the list held no blades when
    /// index 0 was spawned.
    /// </summary>
    private void FanAnimation(int index)
    {
        float lastEulerZ = (index == 0) ? 70 : ((70 - ((index - 1) * 10)));
        float index_eulerZ = 70 - (index * 10);
        float duration = (index == 0) ? 0 : 0.1f;
        GameObject newObj = PoolManager.Instance.SpawnInList(FAN_OBJ_NAME, fan_Obj, m_FanObjList);
        newObj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, lastEulerZ));
        newObj.transform.localPosition = Vector3.zero;
        newObj.transform.localScale = new Vector3(1f, 1f, 1f);
        newObj.SetActive(true);

        Sequence seq = NewSequence();
        seq.Append(m_FanObjList[index].transform.DORotate(new Vector3(0, 0, index_eulerZ), 0.01f).SetEase(Ease.OutBack)).AppendCallback(() =>
        {
            if (index + 1 < 15 + 1 - 1)
            {
                index += 1;
                FanAnimation(index);
            }
            else
            {
                // After the last blade, the status image fades in while the rays grow in.
                StatusImageAlphaAnimation();
                LightScaleAnimation();
            }
        });
        CheckSequence(seq);
    }

    private void StatusImageAlphaAnimation()
    {
        float alpha = 0;
        Sequence seq = NewSequence();
        seq.Append(DOTween.To(() => alpha, (x) => alpha = x, 1.0f, 0.35f).SetEase(Ease.OutBack).OnUpdate(() =>
        {
            statusImageTransform.SetAlpha(alpha);
        }));
        CheckSequence(seq);
    }

    private void LightScaleAnimation()
    {
        light_Transform.gameObject.SetActive(true);
        float alpha = 0;

        Sequence seq = NewSequence();
        // The rays scale to 1.5 while fading to full alpha over the same 0.25 seconds, then settle
        // back to scale 1.
        seq.Append(light_Transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.25f))
        .Join(DOTween.To(() => alpha, (x) => alpha = x, 1.0f, 0.25f).SetEase(Ease.OutBack).OnUpdate(() =>
        {
            light_Transform.SetAlpha(alpha);
        })
        ).Append(light_Transform.DOScale(new Vector3(1, 1f, 1f), 0.25f)
        .SetEase(Ease.OutBack));
        CheckSequence(seq);
    }

    /// <summary>
    /// Each flower grows from 0 to 1.5 while fading in, then eases back to scale 1. Each step lasts
    /// a random 0.01 to 0.05 seconds, and the next flower starts only after the previous one
    /// finishes. It requires at least six entries in targetList.
    /// </summary>
    private void FlowerAnimation(int index, List<Transform> targetList)
    {
        float alpha = 0f;
        float _duration = UnityEngine.Random.Range(0.01f, 0.05f);
        Sequence seq = NewSequence();
        seq.Append(DOTween.To(() => alpha, (x) => alpha = x, 1.5f, _duration).OnUpdate(() =>
        {
            targetList[index].SetAlpha(alpha);
            targetList[index].localScale = new Vector3(alpha, alpha, 1f);
        })).Append(DOTween.To(() => alpha, (x) => alpha = x, 1f, _duration).SetEase(Ease.OutBack).OnUpdate(() =>
        {
            targetList[index].localScale = new Vector3(alpha, alpha, 1f);
        })).AppendCallback(() =>
        {
            if (index + 1 < 6)
            {
                index += 1;
                FlowerAnimation(index, targetList);
            }
            else
            {
                // The sixth flower ends the skippable part, so the skip button is hidden.
                skip_Obj.SetActive(false);
            }
        });
        CheckSequence(seq);
    }

    private void CheckSequence(Sequence targetSequence)
    {
        // This only has an effect on sequences made while a skip is in progress, which NewSequence
        // leaves out of m_SequenceList. It finishes them immediately so the recursive chains reach
        // their end.
        if (m_IsSkip && targetSequence.IsPlaying())
            targetSequence.Complete(true);
    }

    private Sequence NewSequence()
    {
        Sequence seq = DOTween.Sequence();

        if (!m_SequenceList.Contains(seq) && !m_IsSkip)
            m_SequenceList.Add(seq);

        return seq;
    }

    private void RearrangeFlower(string type, List<Transform> targetList)
    {
        targetList.Clear();
        GameObject flowersObj = Utility.GetGameObject(main_Obj, type);
        // This keeps drawing random children until six distinct ones are found, so the Flowers
        // object needs at least six children.
        do
        {
            int rand = UnityEngine.Random.Range(0, flowersObj.transform.childCount);
            Transform child = flowersObj.transform.GetChild(rand);
            if (!targetList.Contains(child))
                targetList.Add(child);
        } while (targetList.Count < 6);
    }

    private void Reset()
    {
        m_CanConfirm = false;
        skip_Obj.SetActive(true);
        continueObj.SetActive(true);
        // Kill, unlike Complete, stops sequences without firing their callbacks, so no recursive
        // step from an earlier run spawns more objects.
        foreach (Sequence seq in m_SequenceList)
        {
            if (seq != null)
                seq.Kill();
        }
        m_SequenceList.Clear();
        PoolManager.Instance.DespawnList(CHAR_OBJ_NAME, m_CharObjList);
        PoolManager.Instance.DespawnList(FAN_OBJ_NAME, m_FanObjList);
        PoolManager.Instance.DespawnList(LIGHT_OBJ_NAME, m_LightObjList);
        light_Transform.gameObject.SetActive(false);
        light_Transform.transform.localScale = Vector3.zero;
        light_Transform.SetAlpha(0);
        statusImageTransform.SetAlpha(0);
        main_Obj.transform.localPosition = Vector3.zero;

        // This kills any tween that still targets light_Transform, so an earlier scale cannot
        // overwrite the zero scale set above.
        DOTween.Kill(light_Transform);
    }
}
