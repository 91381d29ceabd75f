using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using APIClass;

/// <summary>
/// Runs one battle: the stage, its waves (all built before the fight), the state (Ready, Start,
/// End), the timer, game speed, pause, auto and casting, and the end: the three-star flags, the
/// end-of-battle request and the result popup (or the defeat path).
/// Three-star flags: [0] the stage is cleared, [1] cleared within the stage's time_limit (seconds of
/// fight; none set counts as met), [2] no unit of the party died.
/// </summary>
public class GameplayManager : MonoBehaviourSingleton<GameplayManager>
{
    public enum State
    {
        Ready,
        Start,
        End,
    }

    /// <summary>Game speed changes (units, statuses and effects follow it).</summary>
    public UnityAction<float> onSpeed;
    /// <summary>The end of the battle: true for a win.</summary>
    public UnityAction<bool> onEnd;

    /// <summary>Where the party starts and how far ahead of its front unit a wave appears.</summary>
    private const float PARTY_START_X = 0f;
    private const float WAVE_DISTANCE = 600f;
    /// <summary>The party walks this long (game seconds) before the first wave appears.</summary>
    private const float READY_TIME = 1f;
    /// <summary>The defeat message's translation key.</summary>
    private const string DEFEAT_MESSAGE = "battle_defeat";
    /// <summary>Pause between the last death and the result.</summary>
    private const float END_DELAY = 1.5f;

    private State m_State = State.Ready;
    private string m_StageID;
    private Master_Data.Stage_Data m_StageData;
    private Master_Data.Stage_Type_Data m_StageTypeData;
    private int m_Wave = 1;
    private int m_MaxWave = 1;
    private int m_SpawnedWave = 0;
    private float m_TimeScale = 1f;
    private float m_GameTimer = 0f;
    private bool m_IsPause = false;
    private bool m_IsCasting = false;
    private BasicAI m_CastingAI;
    private bool m_IsMask = false;
    private bool m_IsBossWave = false;
    private bool m_IsAuto = true;
    private bool m_IsWin = false;
    private int[] m_Stars = new int[3];
    private RectTransform m_Field;
    private RectTransform m_Camera;

    #region Property
    public State GameState { get { return m_State; } }
    public string StageID { get { return m_StageID; } }
    public Master_Data.Stage_Data StageData { get { return m_StageData; } }
    public Master_Data.Stage_Type_Data StageTypeData { get { return m_StageTypeData; } }
    public int Wave { get { return m_Wave; } }
    public int MaxWave { get { return m_MaxWave; } }
    public float TimeScale { get { return m_TimeScale; } }
    public float GameTimer { get { return m_GameTimer; } }
    public bool IsPause { get { return m_IsPause; } }
    public bool IsCasting { get { return m_IsCasting; } }
    public bool IsMask { get { return m_IsMask; } }
    public bool IsBossWave { get { return m_IsBossWave; } }
    public bool IsAuto { get { return m_IsAuto; } }
    public bool IsWin { get { return m_IsWin; } }
    public int[] Stars { get { return m_Stars; } }
    /// <summary>The battle field the units stand on.</summary>
    public RectTransform Field { get { return m_Field; } }
    #endregion

    #region Stage
    public void SetStage(string stageId)
    {
        m_StageID = stageId;
        Master_Data master = GameAPI.Instance.GetMaster_Data();
        m_StageData = master.stage_data.GetData(stageId);
        string typeKey = ((int)m_StageData.type).ToString();
        m_StageTypeData = master.stage_type_data != null && master.stage_type_data.ContainsKey(typeKey) ? master.stage_type_data.GetData(typeKey) : null;
        m_MaxWave = m_StageData.ene_group == null ? 0 : m_StageData.ene_group.Length;
        if ((int)m_StageData.waves > 0 && (int)m_StageData.waves < m_MaxWave)
        {
            m_MaxWave = m_StageData.waves;
        }
    }

    /// <summary>
    /// Builds the battle: the field, the party, every wave, the support and the guardian; onReady
    /// runs once all models are loaded, and the fight starts.
    /// </summary>
    public void PreGame(UnityAction onReady)
    {
        m_State = State.Ready;
        m_Wave = 1;
        m_SpawnedWave = 0;
        m_GameTimer = 0f;
        m_IsPause = false;
        m_IsCasting = false;
        m_IsMask = false;
        m_IsBossWave = false;
        m_IsWin = false;
        m_Stars = new int[3];
        m_IsAuto = true;
        LootManager.Instance.Clear();
        ConditionManager.Instance.Clear();
        MakeField();

        var party = PartyData();
        var stageType = (ENUM.StageType)(int)m_StageData.type;
        var support = GameAPI.Instance.GetPlayer_Enter_Stage();
        bool hasSupport = (stageType == ENUM.StageType.Main || stageType == ENUM.StageType.Elite)
            && (m_StageTypeData == null || (bool)m_StageTypeData.helper)
            && support != null && support.support_unit_data != null && Utility.StringCheck((string)support.support_unit_data.unit_id);

        // The arena: the opponent's team of Player_User_Teaminfo instead of waves.
        var arena = stageType == ENUM.StageType.Arena ? ArenaData() : null;
        int pending = 1 + m_MaxWave + (hasSupport ? 1 : 0) + (arena != null ? 1 : 0);
        UnityAction done = () =>
        {
            pending--;
            if (pending == 0)
            {
                if (onReady != null) onReady();
                StartCoroutine(Begin());
            }
        };

        if (party.Length > 0)
        {
            AIManager.Instance.GenerateParty(party, m_Field, PARTY_START_X, done);
        }
        else
        {
            done();
        }
        Master_Data master = GameAPI.Instance.GetMaster_Data();
        for (int w = 1; w <= m_MaxWave; w++)
        {
            var group = master.enemy_group_data.GetData((string)m_StageData.ene_group[w - 1]);
            if (group != null && group.enemy_list != null && group.enemy_list.Length > 0)
            {
                AIManager.Instance.GenerateEnemy(group.enemy_list, w, m_Field, 0f, done);
            }
            else
            {
                done();
            }
        }
        if (arena != null)
        {
            AIManager.Instance.GenerateArena(arena, m_Field, PARTY_START_X + WAVE_DISTANCE, done);
        }
        if (hasSupport)
        {
            AIManager.Instance.GenerateSupport(support.support_unit_data, m_Field, done);
        }
        if (m_StageTypeData != null && (bool)m_StageTypeData.lock_guardian)
        {
            var guardianId = DataManager.Instance.GetUsingGuardian();
            var guardians = GameAPI.Instance.GetPlayer_Guardian();
            if (Utility.StringCheck(guardianId) && guardians != null && guardians.guardian_data != null && guardians.guardian_data.ContainsKey(guardianId))
            {
                AIManager.Instance.GenerateGuardianFakeAI(guardians.guardian_data.GetData(guardianId), m_Field);
            }
        }
    }

    /// <summary>The party in use (Player_Party use_party), as stat data; launched from the editor test, its test party.</summary>
    private CharacterStatManager.Data[] PartyData()
    {
        var list = new List<CharacterStatManager.Data>();
        if (GameManager.Instance.FromSceneName == "GameplayTest")
        {
            foreach (GameplayTestManager.PartyTest.Character character in GameplayTestManager.Instance.Party.character.data_Dict.Values)
            {
                if ((string)character.id != "0") list.Add(CharacterStatManager.Instance.ConvertToData(character));
            }
            return list.ToArray();
        }
        var party = GameAPI.Instance.GetPlayer_Party();
        if (party != null && party.party_data != null)
        {
            string key = Utility.LoadString(party.use_party, string.Empty);
            if (party.party_data.ContainsKey(key))
            {
                foreach (int unitId in party.party_data[key])
                {
                    var id = unitId.ToString();
                    if (unitId != 0 && DataManager.Instance.GetUnitData(id) != null && !list.Exists(d => (string)d.id == id))
                    {
                        list.Add(CharacterStatManager.Instance.ConvertToData(id, DataManager.Instance.GetUnitData(id)));
                    }
                }
            }
        }
        return list.ToArray();
    }

    /// <summary>The arena opponent's team (Player_User_Teaminfo), as stat data.</summary>
    private CharacterStatManager.Data[] ArenaData()
    {
        var list = new List<CharacterStatManager.Data>();
        foreach (var unit in GameAPI.Instance.GetPlayer_User_Teaminfo().teaminfo_data)
        {
            list.Add(new CharacterStatManager.Data { id = (string)unit.unit_id, level = (int)unit.lv, starLV = (int)unit.star_lv, qualityLV = (int)unit.quality_lv,
                equipInfo = new ObscuredInt[0][], other = new Dictionary<ObscuredString, ObscuredFloat>() });
        }
        return list.ToArray();
    }

    private void MakeField()
    {
        if (m_Field != null)
        {
            Destroy(m_Field.gameObject);
        }
        var field = new GameObject("Battlefield");
        m_Field = field.AddComponent<RectTransform>();
        var camera = new GameObject("Camera");
        m_Camera = camera.AddComponent<RectTransform>();
        camera.transform.SetParent(field.transform, false);
    }

    /// <summary>Ready: the party walks in; then the first wave appears and the fight starts.</summary>
    private IEnumerator Begin()
    {
        m_State = State.Ready;
        AIManager.Instance.SetPlayerReady();
        float t = 0f;
        while (t < READY_TIME)
        {
            if (!m_IsPause) t += Time.deltaTime * m_TimeScale;
            yield return null;
        }
        m_State = State.Start;
        AIManager.Instance.StartCD();
        if ((ENUM.StageType)(int)m_StageData.type == ENUM.StageType.Arena)
        {
            // The arena team stands on the field already.
            AIManager.Instance.SetReady();
        }
        else
        {
            SpawnWave();
        }
    }

    private void SpawnWave()
    {
        m_SpawnedWave = m_Wave;
        m_IsBossWave = false;
        var front = AIManager.Instance.GetFrontAI();
        float x = (front != null ? front.Position.x : PARTY_START_X) + WAVE_DISTANCE;
        StartCoroutine(AIManager.Instance.SortPartyPos(ENUM.PlayerType.Enemy, x));
    }
    #endregion

    #region Control
    public void SetSpeed(float speed)
    {
        m_TimeScale = speed;
        if (onSpeed != null) onSpeed(speed);
    }

    public void SetAuto(bool isAuto)
    {
        m_IsAuto = isAuto;
    }

    /// <summary>Pauses or resumes the battle: the units, the timer, the skills.</summary>
    public void Pause(bool isPause)
    {
        m_IsPause = isPause;
        AIManager.Instance.Pause(isPause);
        if (onSpeed != null) onSpeed(isPause ? 0f : m_TimeScale);
    }

    /// <summary>A player-side ultimate: the other units wait until it is over.</summary>
    public void Casting(BasicAI ai)
    {
        m_IsCasting = true;
        m_CastingAI = ai;
        SetMask(true);
    }

    public void FinishCasting(BasicAI ai)
    {
        if (ai == m_CastingAI || m_CastingAI == null)
        {
            m_IsCasting = false;
            m_CastingAI = null;
            SetMask(false);
        }
    }

    /// <summary>The dark mask behind a casting unit.</summary>
    public void SetMask(bool isMask)
    {
        m_IsMask = isMask;
    }

    public void SetIsBossWave(bool isBossWave)
    {
        m_IsBossWave = isBossWave;
    }

    /// <summary>What the screen looks at: just behind the party's front.</summary>
    public RectTransform GetCameraRect()
    {
        return m_Camera;
    }

    /// <summary>A blow of value on ai: the fight ends on it when it kills the last enemy (checked by EndGame).</summary>
    public void SlowMoCheck(BasicAI ai, int value)
    {
    }
    #endregion

    #region End
    /// <summary>Ends the battle once; later calls (more deaths, a double wipe) change nothing.</summary>
    public void EndGame(bool isWin)
    {
        if (m_State == State.End)
        {
            return;
        }
        m_State = State.End;
        m_IsWin = isWin;
        m_IsCasting = false;
        if (isWin)
        {
            m_Stars[0] = 1;
            m_Stars[1] = (int)m_StageData.time_limit <= 0 || m_GameTimer <= (int)m_StageData.time_limit ? 1 : 0;
            m_Stars[2] = AIManager.Instance.IsAllAlive() ? 1 : 0;
        }
        if (onEnd != null) onEnd(isWin);
        StartCoroutine(Finish(isWin));
    }

    private IEnumerator Finish(bool isWin)
    {
        yield return new WaitForSeconds(END_DELAY);
        // Launched from the editor test (no stage entered on the server): back to its popup (Loading_Main reopens it).
        if (GameManager.Instance.FromSceneName == "GameplayTest")
        {
            GameManager.Instance.LoadScenes("GameplayTest");
            yield break;
        }
        var stageType = (ENUM.StageType)(int)m_StageData.type;
        if (stageType == ENUM.StageType.Arena)
        {
            // Won or lost, the arena result shows the rank and rewards Challengeresult returned.
            GameAPI.Instance.Player_Ranking_Realtime_Challengeresult(isWin, (ok, code, data) =>
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ArenaBattleResult, isWin);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ArenaBattleResult);
            });
            yield break;
        }
        if (!isWin)
        {
            if (stageType == ENUM.StageType.Cave)
            {
                GameAPI.Instance.Cave_Fight_End(0, null);
            }
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(DEFEAT_MESSAGE), () =>
            {
                // A cave or daily dungeon goes back to the panel it set before the fight.
                if (stageType == ENUM.StageType.Main || stageType == ENUM.StageType.Elite) GameManager.Instance.SetSceneAction(null, ENUM.GamePanelType.Stage);
                GameManager.Instance.LoadScenes("Menu");
            });
            yield break;
        }
        int clearTime = Mathf.RoundToInt(m_GameTimer);
        if (stageType == ENUM.StageType.Main || stageType == ENUM.StageType.Elite)
        {
            int score = DataManager.Instance.CalculateStageScore(m_Stars, clearTime);
            GameManager.Instance.Player_Stage_Victory(m_Stars, score, () => ShowResult(clearTime));
        }
        else if (stageType == ENUM.StageType.Coin || stageType == ENUM.StageType.Exp || stageType == ENUM.StageType.Challenge)
        {
            // A daily dungeon: the stars won go to the server, its reply (bonus loot) is shown by the SP result.
            GameAPI.Instance.Dungeon_Fight_Victory(m_Stars[0] + m_Stars[1] + m_Stars[2], (ok, code, data) =>
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SPStageFinish, clearTime, m_Stars, stageType);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SPStageFinish);
            });
        }
        else if (stageType == ENUM.StageType.Cave)
        {
            GameAPI.Instance.Cave_Fight_End(1, (ok, code, data) => ShowResult(clearTime));
        }
        else
        {
            ShowResult(clearTime);
        }
    }

    private void ShowResult(int clearTime)
    {
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.BattleWin, AIManager.Instance.GetPlayerState(), clearTime, m_Stars);
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.BattleWin);
    }
    #endregion

    private void Update()
    {
        if (m_State != State.Start || m_IsPause)
        {
            return;
        }
        // A caster killed during its ultimate (a blow already on its way) never finishes it: the others go on.
        if (m_IsCasting && m_CastingAI != null && m_CastingAI.IsDead)
        {
            FinishCasting(m_CastingAI);
        }
        if (!m_IsCasting)
        {
            m_GameTimer += Time.deltaTime * m_TimeScale;
        }
        // The next wave comes once the one on the field is gone.
        if (m_SpawnedWave == m_Wave && m_Wave < m_MaxWave && AIManager.Instance.EnemyAI_List.Count == 0)
        {
            m_Wave++;
            SpawnWave();
        }
        var front = AIManager.Instance.GetFrontAI();
        if (front != null && m_Camera != null)
        {
            m_Camera.anchoredPosition = new Vector2(front.Position.x - 300f, 0f);
        }
    }
}
