using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using ElneRo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/**
 * @brief		StatusManager
 * @details		상태이상 관리
 */
public class StatusManager : MonoBehaviourSingleton<StatusManager>
{
    #region CLASS
    /// <summary>
    /// One stack of a status on a target; fields left unset keep the defaults -1 for type, duration
    /// and tick.
    /// </summary>
    public class EffectData
    {
        public ObscuredString id;
        public ObscuredInt type;
        public ObscuredFloat value;
        public ObscuredFloat rate;
        public ObscuredFloat statValue;
        public ObscuredFloat duration;
        public ObscuredFloat tick;
        public ObscuredString[] status_target;
        public BasicAI fromAI;

        public EffectData()
        {
            id = string.Empty;
            type = -1;
            value = 0f;
            rate = 0f;
            statValue = 0f;
            // Duration -1 means no timer; -2 elsewhere means apply once.
            duration = -1f;
            tick = -1f;
            status_target = new ObscuredString[0];
        }
    }
    #endregion

    #region ENUM
    public enum StatusType
    {
        /** @brief 상시 적용됨 */
        Passive = 0,
        /** @brief 버프 */
        Buff = 3,
        /** @brief 디버프 */
        Debuff = 4,
        /** @brief 지속대미지 */
        DOTDmg = 7,
        /** @brief 지속회복 */
        DOTHeal = 8,
        /** @brief 지속상태해제(DOT) */
        DOTRemoveStatusN = 9,
        /** @brief 지속상태해제(버프DOT) */
        DOTRemoveStatusP = 13,
        /** @brief 상태해제 */
        Entry = 14,
    }
    #endregion

    #region VARIABLE
    /** @brief 타임 스케일 */
    private float m_TimeScale;
    /** @brief 상태이상 리스트 */
    private Dictionary<BasicAI, Dictionary<ObscuredString, List<EffectData>>> m_StatusList = new Dictionary<BasicAI, Dictionary<ObscuredString, List<EffectData>>>();
    /** @brief 상태이상 이펙트 리스트 */
    private Dictionary<BasicAI, Dictionary<ObscuredString, Effect>> m_EffectList = new Dictionary<BasicAI, Dictionary<ObscuredString, Effect>>();
    /** @brief 시퀀스 리스트 */
    private List<Sequence> m_SequenceList = new List<Sequence>();
    /** @brief 화염 색 */
    private readonly Color BURN = new Color(253f / 255f, 134f / 255f, 46f / 255f, 1f);
    /** @brief 중독 색 */
    private readonly Color POISON = new Color(148f / 255f, 25f / 255f, 208f / 255f, 1f);
    #endregion

    #region PROPERTY
    public Dictionary<BasicAI, Dictionary<ObscuredString, List<EffectData>>> StatusList { get { return m_StatusList; } }
    #endregion

    #region FUNC
    /**
	 * @brief 		OnAwake
	 * @details		초기화
	 * @param		none
	 * @return		none
	 */
    protected override void OnAwake()
    {
        // OnSpeed updates the running sequences whenever the game speed changes.
        MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed += OnSpeed;
    }

    /**
	 * @brief 		OnSpeed
	 * @details		스피드 설정
	 * @param		speed - 속도
	 * @return		none
	 */
    private void OnSpeed(float speed)
    {
        // Kept so every running status sequence follows the current game speed.
        m_TimeScale = speed;

        foreach (var item in m_SequenceList)
        {
            if (item != null)
            {
                item.timeScale = speed;
            }
        }
    }

    /**
	 * @brief 		GetBuffValue
	 * @details		특정 스탯 합계 반환
	 * @param		targetAI - 대상
	 * @param		type - 스탯 타입
	 * @param		shouldCheck - 체크 여부
	 * @return		float
	 */
    public float GetBuffValue(BasicAI targetAI, ENUM.StatType type, bool shouldCheck = true)
    {
        if (targetAI == null)
        {
            return 0f;
        }
        /** @brief 해당 스탯 추출 or 차감 */
        if (CONST.StatStatusDict.ContainsKey(type))
        {
            // Index 0 of the StatStatusDict entry is the raising status ID and index 1 the
            // lowering one; for example 30 from the raise and 10 from the lower gives 20.
            return StatusValue(CONST.StatStatusDict[type][0], targetAI, shouldCheck) - StatusValue(CONST.StatStatusDict[type][1], targetAI, shouldCheck);
        }
        return 0f;
    }

    /**
	 * @brief 		GetBuffRate
	 * @details		특정 스탯 합계 반환
	 * @param		targetAI - 대상
	 * @param		type - 스탯 타입
	 * @param		shouldCheck - 체크 여부
	 * @return		float
	 */
    public float GetBuffRate(BasicAI targetAI, ENUM.StatType type, bool shouldCheck = true)
    {
        if (targetAI == null)
        {
            return 0f;
        }
        /** @brief 해당 스탯 추출 or 차감 */
        if (CONST.StatStatusDict.ContainsKey(type))
        {
            return StatusRate(CONST.StatStatusDict[type][0], targetAI, shouldCheck) - StatusRate(CONST.StatStatusDict[type][1], targetAI, shouldCheck);
        }
        return 0f;
    }

    /**
	 * @brief 		GetBuffStat
	 * @details		상태이상 스탯 합계 반환
	 * @param		targetAI - 대상
	 * @param		type - 스탯 타입
	 * @param		shouldCheck - 체크 여부
	 * @return		float
	 */
    public float GetBuffStat(BasicAI targetAI, ENUM.StatType type, bool shouldCheck = true)
    {
        if (targetAI == null)
        {
            return 0f;
        }
        if (CONST.StatStatusDict.ContainsKey(type))
        {
            // The raising side sums statValue while the lowering side sums rate.
            return StatusBuffStat(CONST.StatStatusDict[type][0], targetAI, shouldCheck) - StatusRate(CONST.StatStatusDict[type][1], targetAI, shouldCheck);
        }
        return 0f;
    }

    /**
	 * @brief 		HasStatus
	 * @details		상태 이상 존재 여부 확인
	 * @param		id - 상태 ID
	 * @param		targetAI - 대상
	 * @return		bool
	 */
    public bool HasStatus(string id, BasicAI targetAI)
    {
        if (targetAI == null)
        {
            return false;
        }
        /** @brief 상태이상 리스트에 해당 상태이상이 있으면 true 없으면 false */
        if (m_StatusList.ContainsKey(targetAI))
        {
            return m_StatusList[targetAI].ContainsKey(id) && m_StatusList[targetAI][id].Count > 0;
        }
        return false;
    }

    /**
	 * @brief 		HasDisableStatus
	 * @details		시전 불가능한 상태인지 확인
	 * @param		targetAI - 대상
	 * @return		bool
	 */
    public bool HasDisableStatus(BasicAI targetAI)
    {
        if (targetAI == null)
        {
            return false;
        }
        // Any stack of these four IDs makes the target unable to cast.
        if (HasStatus("101", targetAI) || HasStatus("104", targetAI) || HasStatus("114", targetAI) || HasStatus("115", targetAI))
        {
            return true;
        }
        return false;
    }

    /**
	 * @brief 		HasStatusEffect
	 * @details		이펙트 존재 여부 확인
	 * @param		id - 상태 ID
	 * @param		targetAI - 대상
	 * @return		bool
	 */
    public bool HasStatusEffect(string id, BasicAI targetAI)
    {
        if (m_EffectList.ContainsKey(targetAI))
        {
            // The status list for the target is indexed directly, so it must hold the ID whenever
            // the effect list does.
            return m_EffectList[targetAI].ContainsKey(id) && m_StatusList[targetAI][id] != null;
        }

        return false;
    }

    /**
	 * @brief 		StatusEffect
	 * @details		상태 이상 효과 추출
	 * @param		id - 상태 ID
	 * @param		targetAI - 대상
	 * @return		List<EffectData>
	 */
    public List<EffectData> StatusEffect(string id, BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id))
        {
            return m_StatusList[targetAI][id];
        }
        // A fresh empty list is returned for a missing ID, so edits to it do not reach the status
        // list.
        return new List<EffectData>();
    }

    /// <summary>
    /// Spends deduction against the value of each stack in order; a stack that fully absorbs it is
    /// reduced and the loop stops, for example 50 against stacks 30 and 40 leaves 0 and 20.
    /// </summary>
    public void CheckStatus(string id, BasicAI targetAI, int deduction)
    {
        if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id))
        {
            var tempValue = (float)deduction;

            for (int i = 0; i < m_StatusList[targetAI][id].Count; ++i)
            {
                if (tempValue - m_StatusList[targetAI][id][i].value > 0)
                {
                    tempValue -= m_StatusList[targetAI][id][i].value;
                    m_StatusList[targetAI][id][i].value = 0f;
                }
                else
                {
                    EffectData tempData = m_StatusList[targetAI][id][i];
                    tempData.value -= tempValue;
                    tempValue = 0f;
                    break;
                }
            }
            // Only the first emptied stack is removed, because removal changes the list being
            // enumerated.
            foreach (var item in m_StatusList[targetAI][id])
            {
                if (item.value <= 0)
                {
                    RemoveStatus(item, targetAI);
                    break;
                }
            }
        }
    }

    /**
	 * @brief 		StatusValue
	 * @details		상태 이상 수치 반환
	 * @param		id - 상태 ID
	 * @param		targetAI - 대상
     * @param		shouldCheck - 최대 체크
	 * @return		float
	 */
    public float StatusValue(string id, BasicAI targetAI, bool shouldCheck = true)
    {
        if (targetAI == null)
        {
            return 0f;
        }
        if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id))
        {
            var result = 0f;

            // The list may shrink during removal, so a stack after a removed one can be skipped in
            // the same pass.
            for (int i = 0; i < m_StatusList[targetAI][id].Count; ++i)
            {
                // Stacks of type 0 (Passive) are skipped in the sum.
                if (m_StatusList[targetAI][id][i].type != 0)
                {
                    result += m_StatusList[targetAI][id][i].value;

                    // Duration -2 marks a stack that is consumed by the read: its value is summed,
                    // then it is removed when shouldCheck is true.
                    if (m_StatusList[targetAI][id][i].duration == -2f && shouldCheck)
                    {
                        RemoveStatus(m_StatusList[targetAI][id][i], targetAI);

                        // Removing the last stack deletes the ID key, so the loop stops before
                        // indexing a missing list.
                        if (!m_StatusList.ContainsKey(targetAI) || !m_StatusList[targetAI].ContainsKey(id))
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }
        return 0f;
    }

    /**
	 * @brief 		StatusRate
	 * @details		상태 이상 확률 반환
	 * @param		id - 상태 ID
	 * @param		targetAI - 대상
     * @param		shouldCheck - 최대 체크
	 * @return		float
	 */
    public float StatusRate(string id, BasicAI targetAI, bool shouldCheck = true)
    {
        if (targetAI == null)
        {
            return 0f;
        }
        if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id))
        {
            var result = 0f;

            for (int i = 0; i < m_StatusList[targetAI][id].Count; ++i)
            {
                if (m_StatusList[targetAI][id][i].type != 0)
                {
                    result += m_StatusList[targetAI][id][i].rate;

                    if (m_StatusList[targetAI][id][i].duration == -2f && shouldCheck)
                    {
                        RemoveStatus(m_StatusList[targetAI][id][i], targetAI);

                        if (!m_StatusList.ContainsKey(targetAI) || !m_StatusList[targetAI].ContainsKey(id))
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }
        return 0f;
    }

    /**
	 * @brief 		StatusBuffStat
	 * @details		상태 이상 스탯 반환
	 * @param		id - 상태 ID
	 * @param		targetAI - 대상
     * @param		shouldCheck - 최대 체크
	 * @return		float
	 */
    public float StatusBuffStat(string id, BasicAI targetAI, bool shouldCheck = true)
    {
        if (targetAI == null)
        {
            return 0f;
        }
        if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id))
        {
            var result = 0f;

            for (int i = 0; i < m_StatusList[targetAI][id].Count; ++i)
            {
                if (m_StatusList[targetAI][id][i].type != 0)
                {
                    result += m_StatusList[targetAI][id][i].statValue;

                    if (m_StatusList[targetAI][id][i].duration == -2f && shouldCheck)
                    {
                        RemoveStatus(m_StatusList[targetAI][id][i], targetAI);

                        if (!m_StatusList.ContainsKey(targetAI) || !m_StatusList[targetAI].ContainsKey(id))
                        {
                            break;
                        }
                    }
                }
            }
            return result;
        }
        return 0f;
    }

    /**
	 * @brief 		HasAgainstStatus
	 * @details		상태 이상의 상대가 해당 상태이상을 갖고 있는 지 확인
	 * @param		targetAI - 대상
	 * @return		bool
	 */
    public bool HasAgainstStatus(string id, BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            string key;
            foreach (var item in m_StatusList[targetAI].Keys)
            {
                key = item;
                for (int i = 0; i < m_StatusList[targetAI][key].Count; ++i)
                {
                    string target;
                    ObscuredString[] status_targets = m_StatusList[targetAI][key][i].status_target;

                    for (int j = 0; j < status_targets.Length; ++j)
                    {
                        target = status_targets[j];

                        if (target == id)
                        {
                            return true;
                        }
                    }

                }
            }
        }
        return false;
    }

    /**
	 * @brief 		AddBuffStatus
	 * @details		버프 추가
	 * @param		statusID - 상태 ID
	 * @param		effectData - 효과 데이터터
	 * @param		fromAI - 시전자
     * @param		targetAI - 대상
	 * @param		data - 버프 데이터
	 * @return		none
	 */
    public void AddBuffStatus(ObscuredString statusID, APIClass.Master_Data.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data)
    {
        if (targetAI.IsDead)
        {
            return;
        }

        var buffStat = new EffectData();
        buffStat.id = statusID;
        buffStat.type = effectData.skill_type;
        // A null status_target becomes an empty array so later loops never see null.
        buffStat.status_target = effectData.status_target == null ? new ObscuredString[0] : effectData.status_target;
        buffStat.rate = Utility.LoadFloat(data[0]);
        buffStat.value = Utility.LoadFloat(data[1]);
        buffStat.statValue = Utility.LoadFloat(data[2]);
        buffStat.duration = Utility.LoadFloat(data[3]);
        buffStat.fromAI = fromAI;
        AddStatus(statusID, buffStat, fromAI, targetAI);
    }

    /**
	 * @brief 		AddDebuffStatus
	 * @details		디버프 추가
	 * @param		statusID - 상태 ID
	 * @param		effectData - 효과 데이터터
	 * @param		fromAI - 시전자
     * @param		targetAI - 대상
	 * @param		data - 버프 데이터
	 * @return		none
	 */
    public void AddDebuffStatus(ObscuredString statusID, APIClass.Master_Data.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data)
    {
        if (targetAI.IsDead)
        {
            return;
        }

        var buffStat = new EffectData();
        buffStat.id = statusID;
        buffStat.type = effectData.skill_type;
        buffStat.status_target = effectData.status_target == null ? new ObscuredString[0] : effectData.status_target;
        buffStat.rate = Utility.LoadFloat(data[0]);
        buffStat.value = Utility.LoadFloat(data[1]);
        buffStat.statValue = Utility.LoadFloat(data[2]);
        buffStat.duration = Utility.LoadFloat(data[3]);
        buffStat.fromAI = fromAI;
        AddStatus(statusID, buffStat, fromAI, targetAI);
    }

    /**
	 * @brief 		AddDOTDmg
	 * @details		지속 대미지 추가
	 * @param		statusID - 상태 ID
	 * @param		effectData - 효과 데이터터
	 * @param		fromAI - 시전자
     * @param		targetAI - 대상
	 * @param		data - 버프 데이터
	 * @return		none
	 */
    public void AddDOTDmg(ObscuredString statusID, APIClass.Master_Data.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data)
    {
        if (targetAI.IsDead)
        {
            return;
        }

        var dotDmg = new EffectData();
        dotDmg.id = statusID;
        dotDmg.type = effectData.skill_type;
        dotDmg.status_target = effectData.status_target == null ? new ObscuredString[0] : effectData.status_target;
        dotDmg.value = Utility.LoadFloat(data[0]);
        dotDmg.tick = Utility.LoadFloat(data[1]);
        dotDmg.duration = Utility.LoadFloat(data[2]);
        dotDmg.fromAI = fromAI;
        // Duration -2 means apply once now instead of storing the effect.
        if (dotDmg.duration != -2f)
        {
            AddStatus(statusID, dotDmg, fromAI, targetAI);
        }
        else
        {
            // Instant damage uses the same value and color as one DOT tick.
            Damage(targetAI, Mathf.RoundToInt(dotDmg.value), TextColor(statusID));
        }
    }

    /**
	 * @brief 		AddDOTHeal
	 * @details		지속 회복 추가
	 * @param		statusID - 상태 ID
	 * @param		effectData - 효과 데이터터
	 * @param		fromAI - 시전자
     * @param		targetAI - 대상
	 * @param		data - 버프 데이터
	 * @return		none
	 */
    public void AddDOTHeal(ObscuredString statusID, APIClass.Master_Data.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data)
    {
        if (targetAI.IsDead)
        {
            return;
        }

        var dotHeal = new EffectData();
        dotHeal.id = statusID;
        dotHeal.type = effectData.skill_type;
        dotHeal.status_target = effectData.status_target == null ? new ObscuredString[0] : effectData.status_target;
        dotHeal.value = Utility.LoadFloat(data[0]);
        dotHeal.tick = Utility.LoadFloat(data[1]);
        dotHeal.duration = Utility.LoadFloat(data[2]);
        dotHeal.fromAI = fromAI;
        if (dotHeal.duration != -2f)
        {
            AddStatus(statusID, dotHeal, fromAI, targetAI);
        }
        else
        {
            Heal(targetAI, Mathf.RoundToInt(dotHeal.value));
        }
    }

    /**
	 * @brief 		AddDOTRemoveStatus
	 * @details		지속 력션 추가
	 * @param		statusID - 상태 ID
	 * @param		effectData - 효과 데이터터
	 * @param		fromAI - 시전자
     * @param		targetAI - 대상
	 * @param		data - 버프 데이터
	 * @return		none
	 */
    public void AddDOTRemoveStatus(ObscuredString statusID, APIClass.Master_Data.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data)
    {
        if (targetAI.IsDead)
        {
            return;
        }

        var dotRStat = new EffectData();
        dotRStat.id = statusID;
        dotRStat.type = effectData.skill_type;
        dotRStat.status_target = effectData.status_target == null ? new ObscuredString[0] : effectData.status_target;
        dotRStat.rate = Utility.LoadFloat(data[0]);
        dotRStat.value = Utility.LoadFloat(data[1]);
        dotRStat.duration = Utility.LoadFloat(data[2]);
        dotRStat.fromAI = fromAI;
        if (dotRStat.duration != -2f)
        {
            AddStatus(statusID, dotRStat, fromAI, targetAI);
        }
        else
        {
            // Each entry in status_target is dispelled once, at this effect's rate and count.
            for (int i = 0; i < dotRStat.status_target.Length; ++i)
            {
                StatusRemoval(targetAI, dotRStat.status_target[i], dotRStat.rate, Mathf.RoundToInt(dotRStat.value));
            }
        }
    }

    /**
	 * @brief 		AddStatus
	 * @details		상태 추가
	 * @param		statusID - 상태 ID
	 * @param		effectData - 효과 데이터터
	 * @param		fromAI - 시전자
     * @param		targetAI - 대상
	 * @return		none
	 */
    private void AddStatus(ObscuredString statusID, EffectData effectData, BasicAI fromAI, BasicAI targetAI)
    {
        var statusData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().status_data.GetData(statusID);
        // A new stack is refused once the count of non-Passive, non-Entry stacks reaches
        // status_count from master data; Passive and Entry stacks never count toward the cap.
        if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(statusID))
        {
            if (StatusCount(statusID, targetAI) >= statusData.status_count)
            {
                return;
            }
        }
        /** @brief 상태이상에 대상을 추가 */
        if (!m_StatusList.ContainsKey(targetAI))
        {
            m_StatusList.Add(targetAI, new Dictionary<ObscuredString, List<EffectData>>());
        }
        /** @brief 상태이상에 상태ID를 추가 */
        if (!m_StatusList[targetAI].ContainsKey(statusID))
        {
            m_StatusList[targetAI].Add(statusID, new List<EffectData>());
        }
        /** @brief 상태이상 추가 */
        m_StatusList[targetAI][statusID].Add(effectData);

        if (targetAI.onStatus != null)
        {
            targetAI.onStatus(statusID, false);
        }

        CastEffect(statusID, fromAI, targetAI);

        // The cast is done after the list is filled so onStatus, CastEffect and MaxHPCheck all see
        // the new stack.
        var statusType = (StatusType)(int)effectData.type;

        // These IDs stop the target and put it in the Debuff state; HasDisableStatus also treats
        // "114" as blocking casts, but it does not change state here.
        switch ((string)statusID)
        {
            case "101":
            case "104":
            case "115":
                targetAI.Stop();
                targetAI.ChangeState(BasicAI.State.Debuff);
                break;
        }

        // Max HP is recomputed after every add, since a stack may carry an HP stat bonus.
        MaxHPCheck(targetAI);

        // Only non-passive effects with positive duration get a timer; duration -1 or 0 stays
        // until removed by ID, by dispel or by a -2 read.
        if (statusType != StatusType.Passive && effectData.duration > 0)
        {
            float timer = 0f;
            float tick = float.MaxValue;
            var tempSequence = DOTween.Sequence();
            // The new sequence starts at the current game speed; later changes come through
            // OnSpeed.
            tempSequence.timeScale = MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale;

            m_SequenceList.Add(tempSequence);

            // The interval runs 5 seconds past duration so OnUpdate keeps firing until the timer
            // reaches duration; expiry is done by the timer and Kill, not by the interval ending.
            tempSequence.AppendInterval(effectData.duration + 5f).OnUpdate(delegate ()
            {
                // A stack removed before its time (dispelled, removed by ID or with its target)
                // stops its timer and ticks at once.
                if (!m_StatusList.ContainsKey(targetAI) || !m_StatusList[targetAI].ContainsKey(statusID) || !m_StatusList[targetAI][statusID].Contains(effectData))
                {
                    m_SequenceList.Remove(tempSequence);
                    tempSequence.Kill(false);
                    return;
                }

                if (effectData.tick > 0)
                {
                    // tick starts at float.MaxValue, so the first DOT fires on the first update,
                    // then every effectData.tick seconds of scaled time; with tick 1 and duration
                    // 3 that gives hits near 0, 1, 2 and 3.
                    if (tick >= effectData.tick)
                    {
                        DOT(targetAI, statusID, effectData);
                        tick = 0;
                    }
                    // Time is scaled by the sequence's timeScale, which OnSpeed updates, so
                    // doubling game speed halves the real time between ticks.
                    tick += Time.deltaTime * tempSequence.timeScale;
                }

                if (timer < effectData.duration)
                {
                    timer += Time.deltaTime * tempSequence.timeScale;
                }
                else
                {
                    // Expiry removes this exact EffectData instance, so other stacks of the same
                    // ID keep their own timers.
                    RemoveStatus(effectData, targetAI);

                    if (m_SequenceList.Contains(tempSequence))
                    {
                        m_SequenceList.Remove(tempSequence);
                    }
                    // The sequence is dropped from m_SequenceList before Kill so OnSpeed no longer
                    // touches it.
                    tempSequence.Kill(false);
                }
            });
        }
    }

    /**
	 * @brief 		TextColor
	 * @details		텍스트 컬러 반환
	 * @param		statusID - 상태 ID
	 * @return		Color
	 */
    private Color TextColor(string statusID)
    {
        switch (statusID)
        {
            case "101":
            case "104":
            case "115":
            // Unlisted IDs use white text.
            default:
                return Color.white;
            case "102":
                return BURN;
            case "103":
                return POISON;
        }
    }

    /**
	 * @brief 		DOT
	 * @details		DOT
	 * @param		targetAI - 대상
     * @param		statusID - 상태 ID
     * @param		effectData - 정보
	 * @return		none
	 */
    private void DOT(BasicAI targetAI, string statusID, EffectData effectData)
    {
        switch ((StatusType)(int)effectData.type)
        {
            case StatusType.DOTDmg:
                Damage(targetAI, Mathf.RoundToInt(effectData.value), TextColor(statusID));
                break;
            case StatusType.DOTHeal:
                Heal(targetAI, Mathf.RoundToInt(effectData.value));
                break;
            case StatusType.DOTRemoveStatusN:
            case StatusType.DOTRemoveStatusP:
                for (int i = 0; i < effectData.status_target.Length; ++i)
                {
                    StatusRemoval(targetAI, effectData.status_target[i], effectData.rate, Mathf.RoundToInt(effectData.value));
                }
                break;
            default:
                break;
        }
    }

    /**
	 * @brief 		Heal
	 * @details		회복
	 * @param		targetAI - 대상
     * @param		value - 회복 수치
	 * @return		none
	 */
    private void Heal(BasicAI targetAI, int value)
    {
        MonoBehaviourSingleton<HPManager>.Instance.Heal(targetAI, value);
    }

    /**
	 * @brief 		Damage
	 * @details		대미지
	 * @param		targetAI - 대상
     * @param		value - 대미지 수치
     * @param		color - 컬러
	 * @return		none
	 */
    private void Damage(BasicAI targetAI, int value, Color color)
    {
        MonoBehaviourSingleton<GameplayManager>.Instance.SlowMoCheck(targetAI, value);
        MonoBehaviourSingleton<HPManager>.Instance.Damage(targetAI, value, color, false);
    }

    /**
	 * @brief 		StatusRemoval
	 * @details		상태 이상 즉발 해제
	 * @param		targetAI - 대상
	 * @param		statusID - 상태 ID
	 * @param		count - 해제 상태이상 수치
	 * @return		none
	 */
    public void StatusRemoval(BasicAI targetAI, string statusID, float rate, int count)
    {
        // Rate is a percentage scaled to 0..10000; rate 25 becomes 2500, about a 25 percent
        // chance.
        rate *= 100f;

        if (rate >= UnityEngine.Random.Range(0, 10000))
        {
            // IDs "0" to "4" are group dispels; any other ID removes that status count times.
            switch (statusID)
            {
                case "0":
                    RemovePositiveStatus(targetAI);
                    RemovePositiveDOT(targetAI);
                    break;
                case "1":
                    RemoveNegativeStatus(targetAI);
                    RemoveNegativeDOT(targetAI);
                    break;
                case "2":
                    RemoveAllStatus(targetAI);
                    RemovePositiveDOT(targetAI);
                    RemoveNegativeDOT(targetAI);
                    break;
                case "3":
                    RemovePositiveDOT(targetAI);
                    break;
                case "4":
                    RemoveNegativeDOT(targetAI);
                    break;
                default:
                    for (int i = 0; i < count; ++i)
                    {
                        RemoveSingleStatus(statusID, targetAI);
                    }
                    break;
            }
        }
    }

    /**
	 * @brief 		RemovePassiveStatus
	 * @details		패시브 상태 이상 제거
	 * @param		statusID - 상태 ID
     * @param		targetAI - 대상
	 * @return		none
	 */
    public void RemovePassiveStatus(string statusID, BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            string statusKey;
            foreach (var item in m_StatusList[targetAI].Keys)
            {
                statusKey = item;
                var tempIndex = new List<int>();
                for (int i = 0; i < m_StatusList[targetAI][statusKey].Count; ++i)
                {
                    // Only non-passive stacks with duration exactly 600 are taken as
                    // passive-granted entries.
                    if (m_StatusList[targetAI][statusKey][i].id == statusID
                        && (StatusType)(int)m_StatusList[targetAI][statusKey][i].type != StatusType.Passive
                        && m_StatusList[targetAI][statusKey][i].duration == 600f)
                    {
                        tempIndex.Add(i);
                    }
                }
                // Indices are reversed so removing by position does not shift the ones still to
                // visit.
                tempIndex.Reverse();
                foreach (var item2 in tempIndex)
                {
                    m_StatusList[targetAI][statusKey].Remove(m_StatusList[targetAI][statusKey][item2]);
                }

                // Max HP is rechecked after each key even when nothing was removed.
                MaxHPCheck(targetAI);

                if (m_StatusList[targetAI][statusKey].Count <= 0)
                {
                    m_StatusList[targetAI].Remove(statusKey);
                    RemoveEffect(statusKey, targetAI);

                    if (targetAI.onStatus != null)
                    {
                        targetAI.onStatus(statusKey, true);
                    }
                    targetAI.ResetState();
                    // The key dictionary was changed, so enumeration must stop; only the first
                    // emptied key per call is cleaned up.
                    break;
                }
            }
        }
    }

    /**
	 * @brief 		RemoveStatus
	 * @details		상태 이상 제거
	 * @param		target - 상태 정보
	 * @param		targetAI - 대상
	 * @return		none
	 */
    public void RemoveStatus(EffectData target, BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            string statusKey;

            foreach (var item in m_StatusList[targetAI].Keys)
            {
                statusKey = item;
                // Passive and Entry stacks are never removed here.
                if (m_StatusList[targetAI][statusKey].Contains(target)
                    && (StatusType)(int)target.type != StatusType.Passive
                    && (StatusType)(int)target.type != StatusType.Entry)
                {
                    m_StatusList[targetAI][statusKey].Remove(target);
                    MaxHPCheck(targetAI);
                    if (m_StatusList[targetAI][statusKey].Count <= 0)
                    {
                        m_StatusList[targetAI].Remove(statusKey);
                        RemoveEffect(statusKey, targetAI);

                        if (targetAI.onStatus != null)
                        {
                            targetAI.onStatus(statusKey, true);
                        }
                        // ResetState runs whenever an ID fully clears, letting the target leave
                        // the Debuff state.
                        targetAI.ResetState();
                        break;
                    }
                }
            }
        }
    }

    /**
	 * @brief 		RemoveStatus
	 * @details		특정 상태 이상 제거
	 * @param		statusID - 상태 ID
	 * @param		targetAI - 대상
	 * @return		none
	 */
    public void RemoveStatus(string statusID, BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            string statusKey;
            foreach (var item in m_StatusList[targetAI].Keys)
            {
                statusKey = item;
                var tempIndex = new List<int>();
                for (int i = 0; i < m_StatusList[targetAI][statusKey].Count; ++i)
                {
                    if (m_StatusList[targetAI][statusKey][i].id == statusID
                        && (StatusType)(int)m_StatusList[targetAI][statusKey][i].type != StatusType.Passive
                        && (StatusType)(int)m_StatusList[targetAI][statusKey][i].type != StatusType.Entry)
                    {
                        tempIndex.Add(i);
                    }
                }
                tempIndex.Reverse();
                foreach (var item2 in tempIndex)
                {
                    m_StatusList[targetAI][statusKey].Remove(m_StatusList[targetAI][statusKey][item2]);
                }

                MaxHPCheck(targetAI);

                if (m_StatusList[targetAI][statusKey].Count <= 0)
                {
                    m_StatusList[targetAI].Remove(statusKey);
                    RemoveEffect(statusKey, targetAI);

                    if (targetAI.onStatus != null)
                    {
                        targetAI.onStatus(statusKey, true);
                    }
                    targetAI.ResetState();
                    break;
                }
            }
        }
    }

    /**
	 * @brief 		RemoveSingleStatus
	 * @details		특정 상태 이상 1개 제거
	 * @param		statusID - 상태 ID
	 * @param		targetAI - 대상
	 * @return		none
	 */
    private void RemoveSingleStatus(string statusID, BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            string statusKey;
            foreach (var item in m_StatusList[targetAI].Keys)
            {
                statusKey = item;
                var tempIndex = new List<int>();
                for (int i = 0; i < m_StatusList[targetAI][statusKey].Count; ++i)
                {
                    if (m_StatusList[targetAI][statusKey][i].id == statusID
                        && (StatusType)(int)m_StatusList[targetAI][statusKey][i].type != StatusType.Passive
                        && (StatusType)(int)m_StatusList[targetAI][statusKey][i].type != StatusType.Entry)
                    {
                        // Only the first matching stack is taken: one call removes one stack.
                        tempIndex.Add(i);
                        break;
                    }
                }
                tempIndex.Reverse();
                foreach (var item2 in tempIndex)
                {
                    m_StatusList[targetAI][statusKey].Remove(m_StatusList[targetAI][statusKey][item2]);
                }

                MaxHPCheck(targetAI);

                if (m_StatusList[targetAI][statusKey].Count <= 0)
                {
                    m_StatusList[targetAI].Remove(statusKey);
                    RemoveEffect(statusKey, targetAI);

                    if (targetAI.onStatus != null)
                    {
                        targetAI.onStatus(statusKey, true);
                    }
                    targetAI.ResetState();
                    break;
                }
            }
        }
    }

    /**
	 * @brief 		RemoveEffect
	 * @details		이펙트 제거
	 * @param		statusID - 상태 ID
	 * @param		targetAI - 대상
	 * @return		none
	 */
    private void RemoveEffect(string statusID, BasicAI targetAI)
    {
        if (m_EffectList.ContainsKey(targetAI) && m_EffectList[targetAI].ContainsKey(statusID))
        {
            if (m_EffectList[targetAI][statusID] != null)
            {
                // The Effect is destroyed before its slot is removed.
                m_EffectList[targetAI][statusID].Destroy();
            }
            m_EffectList[targetAI].Remove(statusID);
        }
    }

    /**
	 * @brief 		RemoveAI
	 * @details		AI 제거
	 * @param		targetAI - 대상
	 * @return		none
	 */
    public void RemoveAI(BasicAI targetAI)
    {
        // Only the status list is cleared; effects and sequences for the target stay in their own
        // lists.
        if (m_StatusList.ContainsKey(targetAI))
        {
            m_StatusList.Remove(targetAI);
        }
    }

    /**
	 * @brief 		RemovePositiveStatus
	 * @details		모든 버프 제거
	 * @param		targetAI - 대상
	 * @return		none
	 */
    private void RemovePositiveStatus(BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            string statusKey;
            // Keys are copied so every ID is visited, also after an earlier one empties.
            foreach (var item in new List<ObscuredString>(m_StatusList[targetAI].Keys))
            {
                statusKey = item;
                var tempIndex = new List<int>();
                for (int i = 0; i < m_StatusList[targetAI][statusKey].Count; ++i)
                {
                    if ((StatusType)(int)m_StatusList[targetAI][statusKey][i].type == StatusType.Buff
                        || (StatusType)(int)m_StatusList[targetAI][statusKey][i].type == StatusType.DOTRemoveStatusP)
                    {
                        tempIndex.Add(i);
                    }
                }
                tempIndex.Reverse();
                foreach (var item2 in tempIndex)
                {
                    m_StatusList[targetAI][statusKey].Remove(m_StatusList[targetAI][statusKey][item2]);
                }

                MaxHPCheck(targetAI);

                if (m_StatusList[targetAI][statusKey].Count <= 0)
                {
                    RemoveEffect(statusKey, targetAI);
                    m_StatusList[targetAI].Remove(statusKey);

                    if (targetAI.onStatus != null)
                    {
                        targetAI.onStatus(statusKey, true);
                    }
                    targetAI.ResetState();
                }
            }
        }
    }

    /**
	 * @brief 		RemoveNegativeStatus
	 * @details		모든 디버프 제거
	 * @param		targetAI - 대상
	 * @return		none
	 */
    private void RemoveNegativeStatus(BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            string statusKey;
            // Keys are copied so every ID is visited, also after an earlier one empties.
            foreach (var item in new List<ObscuredString>(m_StatusList[targetAI].Keys))
            {
                statusKey = item;
                var tempIndex = new List<int>();
                for (int i = 0; i < m_StatusList[targetAI][statusKey].Count; ++i)
                {
                    if ((StatusType)(int)m_StatusList[targetAI][statusKey][i].type == StatusType.Debuff
                        || (StatusType)(int)m_StatusList[targetAI][statusKey][i].type == StatusType.DOTRemoveStatusN)
                    {
                        tempIndex.Add(i);
                    }
                }
                tempIndex.Reverse();
                foreach (var item2 in tempIndex)
                {
                    m_StatusList[targetAI][statusKey].Remove(m_StatusList[targetAI][statusKey][item2]);
                }

                MaxHPCheck(targetAI);

                if (m_StatusList[targetAI][statusKey].Count <= 0)
                {
                    RemoveEffect(statusKey, targetAI);
                    m_StatusList[targetAI].Remove(statusKey);

                    if (targetAI.onStatus != null)
                    {
                        targetAI.onStatus(statusKey, true);
                    }
                    targetAI.ResetState();
                }
            }
        }
    }

    /**
	 * @brief 		RemoveAllStatus
	 * @details		모든 상태 이상 제거
	 * @param		targetAI - 대상
	 * @return		none
	 */
    private void RemoveAllStatus(BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            string statusKey;
            // Keys are copied so entries can be removed while iterating.
            foreach (var item in new List<ObscuredString>(m_StatusList[targetAI].Keys))
            {
                statusKey = item;
                for (int i = 0; i < m_StatusList[targetAI][statusKey].Count; ++i)
                {
                    if ((StatusType)(int)m_StatusList[targetAI][statusKey][i].type == StatusType.Buff
                        || (StatusType)(int)m_StatusList[targetAI][statusKey][i].type == StatusType.Debuff
                        || (StatusType)(int)m_StatusList[targetAI][statusKey][i].type == StatusType.DOTRemoveStatusP
                        || (StatusType)(int)m_StatusList[targetAI][statusKey][i].type == StatusType.DOTRemoveStatusN)
                    {
                        m_StatusList[targetAI][statusKey].Remove(m_StatusList[targetAI][statusKey][i]);
                        // Stepping back keeps i on the element that moved into the removed slot.
                        --i;

                        MaxHPCheck(targetAI);

                        if (m_StatusList[targetAI][statusKey].Count <= 0)
                        {
                            RemoveEffect(statusKey, targetAI);
                            m_StatusList[targetAI].Remove(statusKey);
                            if (targetAI.onStatus != null)
                            {
                                targetAI.onStatus(statusKey, true);
                            }
                            targetAI.ResetState();
                            // This break leaves only the inner loop; the outer loop moves on to
                            // the next copied key.
                            break;
                        }
                    }
                }
            }
        }
    }

    /**
	 * @brief 		RemovePositiveDOT
	 * @details		모든 버프 지속효과 제거
	 * @param		targetAI - 대상
	 * @return		none
	 */
    private void RemovePositiveDOT(BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            string key;
            foreach (var item in new List<ObscuredString>(m_StatusList[targetAI].Keys))
            {
                key = item;
                for (int i = 0; i < m_StatusList[targetAI][key].Count; ++i)
                {
                    // DOTHeal counts as the positive DOT and DOTDmg as the negative one.
                    if ((StatusType)(int)m_StatusList[targetAI][key][i].type == StatusType.DOTHeal)
                    {
                        m_StatusList[targetAI][key].Remove(m_StatusList[targetAI][key][i]);
                        --i;

                        if (m_StatusList[targetAI][key].Count <= 0)
                        {
                            RemoveEffect(key, targetAI);
                            m_StatusList[targetAI].Remove(key);
                            if (targetAI.onStatus != null)
                            {
                                targetAI.onStatus(key, true);
                            }
                            targetAI.ResetState();
                            break;
                        }
                    }
                }
            }
        }
    }

    /**
	 * @brief 		RemoveNegativeDOT
	 * @details		모든 디버프 지속효과 제거
	 * @param		targetAI - 대상
	 * @return		none
	 */
    private void RemoveNegativeDOT(BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            string key;
            foreach (var item in new List<ObscuredString>(m_StatusList[targetAI].Keys))
            {
                key = item;
                for (int i = 0; i < m_StatusList[targetAI][key].Count; ++i)
                {
                    if ((StatusType)(int)m_StatusList[targetAI][key][i].type == StatusType.DOTDmg)
                    {
                        m_StatusList[targetAI][key].Remove(m_StatusList[targetAI][key][i]);
                        --i;

                        if (m_StatusList[targetAI][key].Count <= 0)
                        {
                            RemoveEffect(key, targetAI);
                            m_StatusList[targetAI].Remove(key);
                            if (targetAI.onStatus != null)
                            {
                                targetAI.onStatus(key, true);
                            }
                            targetAI.ResetState();
                            break;
                        }
                    }
                }
            }
        }
    }

    /**
	 * @brief 		MaxHPCheck
	 * @details		MaxHP 체크
	 * @param		targetAI - 대상
	 * @return		none
	 */
    private void MaxHPCheck(BasicAI targetAI)
    {
        // Max HP is rebuilt from the target's current stats, so it reflects the status list at
        // call time.
        var data = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(targetAI);
        var number = MonoBehaviourSingleton<CharacterStatManager>.Instance.MaxHP(data);
        targetAI.SetMaxHP(Mathf.RoundToInt(number));
    }

    /**
	 * @brief 		StatusCount
	 * @details		상태 이상 갯수 체크
     * @param		statusID - 상태 ID
     * @param		targetAI - 대상
	 * @return		int
	 */
    private int StatusCount(string statusID, BasicAI targetAI)
    {
        var result = 0;
        foreach (var item in m_StatusList[targetAI][statusID])
        {
            // Entry and Passive stacks do not count toward the stack cap.
            if ((StatusType)(int)item.type != StatusType.Entry && (StatusType)(int)item.type != StatusType.Passive)
            {
                ++result;
            }
        }
        return result;
    }

    /**
	 * @brief 		CastEffect
	 * @details		이펙트 시전
	 * @param		statusID - 상태 ID
     * @param		fromAI - 시전자
     * @param		targetAI - 대상
	 * @return		none
	 */
    private void CastEffect(string statusID, BasicAI fromAI, BasicAI targetAI)
    {
        // One visual effect is kept per target and ID, however many stacks exist.
        if (!HasStatusEffect(statusID, targetAI))
        {
            var tempStatus = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().status_data.GetData(statusID);
            Effect tempEffect = null;
            if (Utility.StringCheck(tempStatus.status_effect_ere))
            {
                // With an entry effect, the looping effect starts from the entry effect's
                // callback and is stored in the ID's slot, so RemoveEffect destroys it; a status
                // removed before the entry effect ends gets no looping effect.
                UnityAction tempEffectAction = delegate ()
                {
                    if (Utility.StringCheck(tempStatus.status_effect) && m_EffectList.ContainsKey(targetAI) && m_EffectList[targetAI].ContainsKey(statusID))
                    {
                        tempEffect = MonoBehaviourSingleton<EffectManager>.Instance.CastParticleEffect(tempStatus.status_effect, fromAI, targetAI, string.Empty, true);
                        m_EffectList[targetAI][statusID] = tempEffect;
                    }
                };
                MonoBehaviourSingleton<EffectManager>.Instance.CastParticleEffect(tempStatus.status_effect_ere, fromAI, targetAI, string.Empty, false, tempEffectAction);
            }
            else if (Utility.StringCheck(tempStatus.status_effect))
            {
                tempEffect = MonoBehaviourSingleton<EffectManager>.Instance.CastParticleEffect(tempStatus.status_effect, fromAI, targetAI, string.Empty, true);
            }

            if (!m_EffectList.ContainsKey(targetAI))
            {
                m_EffectList.Add(targetAI, new Dictionary<ObscuredString, Effect>());
            }
            if (!m_EffectList[targetAI].ContainsKey(statusID))
            {
                // The slot is added first so HasStatusEffect sees the ID even while the effect is
                // still null.
                m_EffectList[targetAI].Add(statusID, null);
            }
            m_EffectList[targetAI][statusID] = tempEffect;
        }
    }

    /**
	 * @brief 		GetStatusData
	 * @details		상태이상 정보 반환
	 * @param		id - 상태 ID
	 * @return		APIClass.Master_Data.Status_Data
	 */
    public APIClass.Master_Data.Status_Data GetStatusData(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().status_data.GetData(id);
    }
    #endregion
}
