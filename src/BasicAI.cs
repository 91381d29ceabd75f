using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One battle unit: its stat inputs, HP, state machine, movement, targeting, attacks and death.
/// AIManager creates and drives it.
/// </summary>
public class BasicAI : MonoBehaviour
{
    #region Stat inputs
    private string m_ID;
    private int m_Level;
    private int m_StarLevel;
    private int m_QualityLevel;
    private int m_FavoriteLevel;
    private ObscuredInt[] m_SkillLevel;
    private ObscuredInt[][] m_EquipInfo;
    private Dictionary<ObscuredString, ObscuredFloat> m_Other;
    private Dictionary<ObscuredString, ObscuredFloat> m_Adjustment;

    public string ID { get { return m_ID; } }
    public int Level { get { return m_Level; } }
    public int StarLevel { get { return m_StarLevel; } }
    public int QualityLevel { get { return m_QualityLevel; } }
    public int FavoriteLevel { get { return m_FavoriteLevel; } }
    public ObscuredInt[] SkillLevel { get { return m_SkillLevel; } }
    public ObscuredInt[][] EquipInfo { get { return m_EquipInfo; } }
    public Dictionary<ObscuredString, ObscuredFloat> Other { get { return m_Other; } }
    public Dictionary<ObscuredString, ObscuredFloat> Adjustment { get { return m_Adjustment; } }

    public void SetID(string id) { m_ID = id; }
    public void SetLevel(int level) { m_Level = level; }
    public void SetStarLevel(int star) { m_StarLevel = star; }
    public void SetQualityLevel(int quality) { m_QualityLevel = quality; }
    public void SetFavoriteLevel(int favorite) { m_FavoriteLevel = favorite; }
    public void SetSkillLevel(ObscuredInt[] skillLevel) { m_SkillLevel = skillLevel; }
    public void SetEquipInfo(ObscuredInt[][] equipInfo) { m_EquipInfo = equipInfo; }
    public void SetOther(Dictionary<ObscuredString, ObscuredFloat> other) { m_Other = other; }
    public void SetAdjustment(Dictionary<ObscuredString, ObscuredFloat> adjustment) { m_Adjustment = adjustment; }
    #endregion

    #region State
    public enum State
    {
        None,
        Idle,
        Move,
        Attack,
        Debuff,
        Dead,
    }

    public UnityAction<BasicAI, State> onStateChange;
    public UnityAction<BasicAI, string> onAnimationComplete;
    public UnityAction<BasicAI> onDeath;
    public UnityAction<BasicAI, string> onEvent;
    public UnityAction<string, bool> onStatus;
    public UnityAction<int, int> onHP;

    /// <summary>Walking speed in canvas units per second at game speed 1.</summary>
    private const float MOVE_SPEED = 200f;
    /// <summary>Reach of one point of Character_Data.range (one formation slot).</summary>
    private const float RANGE_UNIT = 150f;
    /// <summary>Events of an attack are spread over this share of the animation.</summary>
    private const float EVENT_SPAN = 0.5f;

    private State m_State = State.None;
    private bool m_IsPlayer;
    private int m_Type;
    private int m_Order;
    private int m_HP;
    private int m_MaxHP;
    private bool m_IsDead;
    private int m_Cost;
    private float m_Energy;
    private bool m_IsCDStarted;
    private bool m_IsSpawnReady;
    private bool m_IsSearching;
    private bool m_IsCasting;
    private bool m_IsSkill_2;
    private bool m_IsPause;
    private float m_Speed = 1f;
    private float m_Alpha = 1f;
    private int m_SortingOrder;
    private float m_OffsetX;
    private float m_LaneY;
    private bool m_HasLane;
    private BasicAI[] m_TargetAIs;
    private int m_SkillIndex;

    private SkeletonGraphic m_Skeleton;
    private string m_AnimName;
    private bool m_AnimLoop;
    private float m_AnimTime;
    private float m_AnimDuration;
    private List<KeyValuePair<float, string>> m_AnimEvents = new List<KeyValuePair<float, string>>();

    public State CurrentState { get { return m_State; } }
    public bool IsPlayer { get { return m_IsPlayer; } }
    public int Type { get { return m_Type; } }
    public int Order { get { return m_Order; } }
    public int HP { get { return m_HP; } }
    public int MaxHP { get { return m_MaxHP; } }
    public bool IsDead { get { return m_IsDead; } }
    public int Cost { get { return m_Cost; } }
    public float Energy { get { return m_Energy; } }
    public bool IsCDStarted { get { return m_IsCDStarted; } }
    public bool IsSpawnReady { get { return m_IsSpawnReady; } }
    public bool IsSearching { get { return m_IsSearching; } }
    public bool IsCasting { get { return m_IsCasting; } }
    public bool IsSkill_2 { get { return m_IsSkill_2; } }
    public bool IsPause { get { return m_IsPause; } }
    public float Speed { get { return m_Speed; } }
    public int SortingOrder { get { return m_SortingOrder; } }
    public BasicAI[] TargetAIs { get { return m_TargetAIs; } }
    /// <summary>Index in the character's skill list of the skill being played (0 is the attack).</summary>
    public int SkillIndex { get { return m_SkillIndex; } }
    public string AnimationName { get { return m_AnimName; } }

    /// <summary>A unit on the field: placed, alive and (for enemies) spawned.</summary>
    public bool IsReady { get { return gameObject.activeSelf && !m_IsDead && m_State != State.None && (m_IsPlayer || m_IsSpawnReady); } }

    public RectTransform Self_Rect { get { return GetComponent<RectTransform>(); } }

    public Vector2 Position { get { return Self_Rect.anchoredPosition; } }

    /// <summary>+1 for the player side (facing right), -1 for enemies and arena opponents.</summary>
    public float Direction { get { return m_IsPlayer ? 1f : -1f; } }

    /// <summary>How far the unit reaches: its character range in formation slots.</summary>
    public float AttackRange { get { return Mathf.Max(1, DataManager.Instance.GetCharacterRange(m_ID)) * RANGE_UNIT; } }
    #endregion

    #region Factory
    /// <summary>Makes the object a battle unit (a UI object), hidden until its model is loaded.</summary>
    public static BasicAI Add(GameObject go)
    {
        if (go.GetComponent<RectTransform>() == null)
        {
            go.AddComponent<RectTransform>();
        }
        var ai = go.AddComponent<BasicAI>();
        go.SetActive(false);
        return ai;
    }

    public void SetIsPlayer(bool isPlayer) { m_IsPlayer = isPlayer; }
    public void SetType(int type) { m_Type = type; }
    public void SetOrder(int order) { m_Order = order; }
    public void SetCost(int cost) { m_Cost = cost; }
    public void SetIsSpanwReady() { m_IsSpawnReady = true; }
    public void SetSpeed(float speed) { m_Speed = speed; ApplySpeed(); }
    public void OnSpeed(float speed) { SetSpeed(speed); }
    public void Pause(bool isPause) { m_IsPause = isPause; ApplySpeed(); }
    public void SetOffsetX(float offset) { m_OffsetX = offset; }
    /// <summary>The lane (y) the unit keeps while it walks.</summary>
    public void SetOffsetY(Vector2 pos) { m_LaneY = pos.y; m_HasLane = true; }
    public void SetIsSearching(bool isSearching) { m_IsSearching = isSearching; }
    public void SetIsCasting(bool isCasting) { m_IsCasting = isCasting; }
    /// <summary>Ends the ultimate (skill_2) once its animation is over.</summary>
    public void SetSkill_2() { m_IsSkill_2 = false; }
    public void SetTargetAI(BasicAI[] targets) { m_TargetAIs = targets; }

    public void SetAlpha(float alpha)
    {
        m_Alpha = alpha;
        if (m_Skeleton != null)
        {
            m_Skeleton.color = new Color(1f, 1f, 1f, alpha);
        }
    }

    public void SetSortingOrder(int order)
    {
        m_SortingOrder = order;
    }

    /// <summary>Lower on the screen is drawn in front.</summary>
    public void SetSortingOrder()
    {
        m_SortingOrder = Mathf.RoundToInt(-Position.y);
    }

    /// <summary>Energy for the ultimate; the ultimate is ready when it reaches the cost.</summary>
    public void AddEnergy(float value)
    {
        if (!m_IsDead)
        {
            m_Energy = Mathf.Min(m_Energy + value, Mathf.Max(m_Cost, 0));
        }
    }

    public void ClearEnergy() { m_Energy = 0f; }
    #endregion

    #region HP
    public void SetHP(int hp)
    {
        m_HP = m_MaxHP > 0 ? Mathf.Clamp(hp, 0, m_MaxHP) : Mathf.Max(hp, 0);
        if (onHP != null) onHP(m_HP, m_MaxHP);
    }

    public void SetMaxHP(int maxHP)
    {
        m_MaxHP = maxHP;
        if (m_HP > m_MaxHP) m_HP = m_MaxHP;
        if (onHP != null) onHP(m_HP, m_MaxHP);
    }

    /// <summary>At 0 HP the unit dies once: it stops and onDeath fires.</summary>
    public void CheckDeath()
    {
        if (m_IsDead || m_HP > 0)
        {
            return;
        }
        m_IsDead = true;
        m_IsSearching = false;
        m_IsCasting = false;
        m_IsSkill_2 = false;
        m_AnimName = null;
        m_AnimEvents.Clear();
        m_State = State.Dead;
        if (onDeath != null) onDeath(this);
    }

    /// <summary>The end of a dead unit after its death effect: it leaves the field.</summary>
    public void Death()
    {
        Unsubscribe();
        gameObject.SetActive(false);
    }

    public void Destroy()
    {
        Unsubscribe();
        Object.Destroy(gameObject);
    }

    private void Unsubscribe()
    {
        if (GameplayManager.Instance != null)
        {
            GameplayManager.Instance.onSpeed -= OnSpeed;
        }
    }
    #endregion

    #region Spine
    /// <summary>Loads the unit's model into a child SkeletonGraphic, then calls onLoaded.</summary>
    public void LoadSpine(string modelId, UnityAction onLoaded)
    {
        var go = new GameObject("Spine");
        go.AddComponent<RectTransform>();
        go.transform.SetParent(transform, false);
        m_Skeleton = go.AddComponent<SkeletonGraphic>();
        AssetBundleManager.Instance.LoadCharacterSpine(modelId, m_Skeleton, false, () =>
        {
            m_Skeleton.Initialize(true);
            SetAlpha(m_Alpha);
            ApplySpeed();
            if (onLoaded != null) onLoaded();
        });
    }

    /// <summary>
    /// Plays an animation. A non-looping one reports onAnimationComplete when its time is over;
    /// the given events are raised (onEvent) spread over its first half, as the model's events would.
    /// </summary>
    public void PlayAnimation(string animName, bool loop, string[] events = null)
    {
        m_AnimName = animName;
        m_AnimLoop = loop;
        m_AnimTime = 0f;
        m_AnimDuration = 1f;
        m_AnimEvents.Clear();
        if (m_Skeleton != null && m_Skeleton.AnimationState != null)
        {
            var entry = m_Skeleton.AnimationState.SetAnimation(0, animName, loop);
            if (entry != null && entry.Animation != null && entry.Animation.Duration > 0f)
            {
                m_AnimDuration = entry.Animation.Duration;
            }
        }
        if (events != null)
        {
            for (int i = 0; i < events.Length; i++)
            {
                if (Utility.StringCheck(events[i]))
                {
                    m_AnimEvents.Add(new KeyValuePair<float, string>(m_AnimDuration * EVENT_SPAN * (i + 1) / events.Length, events[i]));
                }
            }
        }
    }

    private void ApplySpeed()
    {
        if (m_Skeleton != null && m_Skeleton.AnimationState != null)
        {
            m_Skeleton.AnimationState.TimeScale = m_IsPause ? 0f : m_Speed;
        }
    }
    #endregion

    #region State machine
    public void ChangeState(State state)
    {
        m_State = state;
        if (onStateChange != null) onStateChange(this, state);
    }

    public void Idle()
    {
        if (m_IsDead) return;
        PlayAnimation("idle", true);
        ChangeState(State.Idle);
    }

    /// <summary>Stands still without asking for a new action.</summary>
    public void Stop()
    {
        m_IsSearching = false;
        if (!m_IsDead)
        {
            PlayAnimation("idle", true);
        }
    }

    /// <summary>Leaves the Debuff state once no disabling status is left.</summary>
    public void ResetState()
    {
        if (m_State == State.Debuff && !m_IsDead && !StatusManager.Instance.HasDisableStatus(this))
        {
            Idle();
        }
    }

    /// <summary>Walks ahead (toward the other side) along its lane.</summary>
    public void MoveForward()
    {
        if (m_IsDead) return;
        var pos = Position;
        pos.x += Direction * Step();
        pos.y = Lane(pos.y);
        Self_Rect.anchoredPosition = pos;
        if (m_AnimName != "run") PlayAnimation("run", true);
        m_State = State.Move;
    }

    /// <summary>Closes in on the target until it is within reach, then stops searching.</summary>
    public void MoveToward(Vector2 target)
    {
        if (m_IsDead) return;
        var pos = Position;
        var dist = Mathf.Abs(target.x - pos.x);
        if (dist <= AttackRange)
        {
            m_IsSearching = false;
            return;
        }
        pos.x += (target.x >= pos.x ? 1f : -1f) * Step();
        pos.y = Lane(pos.y);
        Self_Rect.anchoredPosition = pos;
        if (m_AnimName != "run") PlayAnimation("run", true);
        m_State = State.Move;
    }

    /// <summary>
    /// A target out of reach is chased; one within reach is attacked when the unit is free
    /// (force: only the reach is checked).
    /// </summary>
    public void CheckTargetDistance(bool force = false)
    {
        if (m_IsDead || m_TargetAIs == null || m_TargetAIs.Length == 0 || m_TargetAIs[0] == null)
        {
            return;
        }
        var dist = Mathf.Abs(m_TargetAIs[0].Position.x - Position.x);
        if (dist > AttackRange)
        {
            m_IsSearching = true;
            return;
        }
        if (!force && m_State != State.Attack && m_State != State.Debuff)
        {
            StartAttack();
        }
    }

    /// <summary>Attacks the target with the skill the skill manager picks (a ready skill or the attack).</summary>
    public void StartAttack()
    {
        if (m_IsDead || m_TargetAIs == null || m_TargetAIs.Length == 0 || m_TargetAIs[0] == null || m_TargetAIs[0].IsDead)
        {
            return;
        }
        if (GameplayManager.Instance.GameState == GameplayManager.State.End || StatusManager.Instance.HasDisableStatus(this))
        {
            return;
        }
        m_IsSearching = false;
        Face(m_TargetAIs[0].Position.x);
        m_SkillIndex = SkillManager.Instance.NextSkillIndex(this);
        PlaySkill(m_SkillIndex);
        ChangeState(State.Attack);
    }

    /// <summary>Plays skill i of the character's skill list with its events.</summary>
    public void PlaySkill(int index)
    {
        m_SkillIndex = index;
        var skill = SkillManager.Instance.GetSkillByIndex(m_ID, index);
        string[] events = null;
        if (skill != null && skill.event_name != null)
        {
            events = new string[skill.event_name.Length];
            for (int i = 0; i < events.Length; i++) events[i] = skill.event_name[i];
        }
        PlayAnimation(SkillManager.AnimationName(index), false, events);
    }

    /// <summary>The ultimate: the unit stops everything else and plays skill_2, ending with finish_casting.</summary>
    public void CastSkill_2()
    {
        m_IsSkill_2 = true;
        m_IsCasting = true;
        m_IsSearching = false;
        m_SkillIndex = SkillManager.SKILL_2_INDEX;
        PlaySkill(SkillManager.SKILL_2_INDEX);
        m_AnimEvents.Add(new KeyValuePair<float, string>(m_AnimDuration * 0.9f, "finish_casting"));
        m_State = State.Attack;
    }

    /// <summary>Starts the unit's energy gain at the start of the fight.</summary>
    public void StartCD()
    {
        m_IsCDStarted = true;
        m_Energy = 0f;
    }

    private void Face(float x)
    {
        var scale = transform.localScale;
        var sign = x >= Position.x ? 1f : -1f;
        scale.x = Mathf.Abs(scale.x) * sign;
        transform.localScale = scale;
    }

    private float Step()
    {
        return MOVE_SPEED * m_Speed * Time.deltaTime;
    }

    private float Lane(float y)
    {
        if (!m_HasLane) return y;
        var step = Step();
        return Mathf.Abs(m_LaneY - y) <= step ? m_LaneY : y + (m_LaneY > y ? step : -step);
    }
    #endregion

    #region MonoBehaviour
    private void Update()
    {
        if (m_IsPause || m_IsDead || m_AnimName == null)
        {
            return;
        }
        m_AnimTime += Time.deltaTime * m_Speed;
        while (m_AnimEvents.Count > 0 && m_AnimEvents[0].Key <= m_AnimTime)
        {
            var ev = m_AnimEvents[0].Value;
            m_AnimEvents.RemoveAt(0);
            if (onEvent != null) onEvent(this, ev);
            if (m_IsDead || m_AnimName == null) return;
        }
        if (!m_AnimLoop && m_AnimTime >= m_AnimDuration)
        {
            var finished = m_AnimName;
            m_AnimName = null;
            if (m_State == State.Attack) m_State = State.Idle;
            if (onAnimationComplete != null) onAnimationComplete(this, finished);
        }
    }
    #endregion
}
