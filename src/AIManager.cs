/*
 * Creates, lays out and drives the battle units (BasicAI) for the player party, enemy waves, arena
 * opponents, a support unit and a stats-only guardian, as a scene-wide singleton. Each Generate
 * method builds units through PopulateAI, which hooks their state, animation, death and event
 * callbacks back into this manager, then loads their Spine models asynchronously. Once every load
 * in a batch completes, the units are registered, and SortPartyPos places them in slots and fills
 * the player or enemy list. Update then runs overlap nudging, player and arena behaviour once the
 * player side is marked ready, and enemy behaviour. Deaths flow through OnDeath into loot,
 * end-of-battle and passive-skill checks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;

public class AIManager : MonoBehaviourSingleton<AIManager>
{
    #region Public Enum

    #endregion

    #region Private Field
    /// <summary>
    /// Player units keyed by character id, filled only by GenerateParty's load callbacks; a second
    /// unit with the same id makes Add throw. AIFunction iterates this dictionary every frame for
    /// the player side.
    /// </summary>
    private Dictionary<string, BasicAI> m_PlayerAIDict = new Dictionary<string, BasicAI>();
    /// <summary>
    /// Player units in slot order, filled by SortPartyPos(Player); the HP sums, checks and
    /// opposing-target lists read this list, not the dictionary.
    /// </summary>
    private List<BasicAI> m_PlayerAIList = new List<BasicAI>();
    /// <summary>
    /// Arena opponents keyed by character id; SortPartyPos(Arena) copies them into m_EnemyAIList,
    /// so in arena stages that list holds these units.
    /// </summary>
    private Dictionary<string, BasicAI> m_ArenaAIDict = new Dictionary<string, BasicAI>();
    /// <summary>
    /// Enemy waves: wave number to units keyed by character id plus "_" and the index in the wave
    /// data. A wave is added only after all of its models have loaded, and EnemyCheck removes it
    /// once all its units are dead.
    /// </summary>
    private Dictionary<int, Dictionary<string, BasicAI>> m_EnemyAIDict = new Dictionary<int, Dictionary<string, BasicAI>>();
    /// <summary>
    /// Units of the current wave (or arena opponents), rebuilt by SortPartyPos and cleared when a
    /// wave is wiped out.
    /// </summary>
    private List<BasicAI> m_EnemyAIList = new List<BasicAI>();
    /// <summary>
    /// Set by GenerateSupport and cleared after its skill animation finishes (see
    /// OnAnimationComplete); CastSupport expects it to be non-null.
    /// </summary>
    private BasicAI m_SupportAI = null;
    /// <summary>
    /// Stats-only unit built by GenerateGuardianFakeAI; it has no model, skills or callbacks.
    /// </summary>
    private BasicAI m_GuardianAI = null;

    /// <summary>
    /// Y of slots 0 and 3, and of any enemy Order above 4, in SortPartyPos.
    /// </summary>
    private const float STARTING_POS_Y = -50f;
    /// <summary>
    /// Horizontal distance between neighbouring slots; half of it is also the horizontal overlap
    /// threshold in CheckPos.
    /// </summary>
    private const float GROUP_GAP = 150f;
    /// <summary>
    /// Vertical push applied to overlapping units in CheckPos.
    /// </summary>
    private const float CLAMP_Y_TOP = 50f;
    private const float CLAMP_Y_BOT = -290f;

    private float m_StartingX = 0f;
    private bool m_IsPlayerReady = false;
    private bool m_IsEnemyReady = false;
    /// <summary>
    /// Read from the stage data in GenerateParty only, so StartCD, loot, end checks and casting
    /// rules assume GenerateParty has run for the current stage.
    /// </summary>
    private ENUM.StageType m_StageType;
    /// <summary>
    /// Throttles death voices: while this sequence is playing (5 s), further death voices are
    /// skipped.
    /// </summary>
    private Sequence m_DeathVocieSequence;
    #endregion

    #region Public Method
    public List<BasicAI> PlayerAI_List
    {
        get { return m_PlayerAIList; }
    }

    public List<BasicAI> EnemyAI_List
    {
        get { return m_EnemyAIList; }
    }

    public BasicAI Support_AI
    {
        get { return m_SupportAI; }
    }

    public BasicAI Guardian_AI
    {
        get { return m_GuardianAI; }
    }

    /// <summary>
    /// Sums current HP across the player list; 0 when the list is empty, for example before
    /// SortPartyPos has run.
    /// </summary>
    public int AllPlayerHP
    {
        get { return m_PlayerAIList.Sum(ai => ai.HP); }
    }

    public int AllPlayerMaxHP
    {
        get { return m_PlayerAIList.Sum(ai => ai.MaxHP); }
    }

    /// <summary>
    /// Covers only units in m_EnemyAIList, that is the current wave or the arena opponents, not
    /// later waves.
    /// </summary>
    public int AllEnemyHP
    {
        get { return m_EnemyAIList.Sum(ai => ai.HP); }
    }

    public int AllEnemyMaxHP
    {
        get
        {
            return m_EnemyAIList.Sum(ai => ai.MaxHP);
        }
    }

    /// <summary>
    /// Gates the player and arena behaviour in Update; it is set from outside through SetReady or
    /// SetPlayerReady.
    /// </summary>
    public bool IsPlayerReady
    {
        get { return m_IsPlayerReady; }
    }

    /// <summary>
    /// False while an enemy wave is spawning in SortPartyPos and true once every spawn effect has
    /// finished; AIFunction keeps units moving forward while it is false.
    /// </summary>
    public bool IsEnemyReady
    {
        get { return m_IsEnemyReady; }
    }

    /// <summary>
    /// Builds one unit per entry, stores it back on the entry, and sets HP and max HP from the stat
    /// manager's MaxHP rounded to an int. Models load asynchronously; the shared count makes the
    /// last completed load start SortPartyPos and run action, so with an empty array neither
    /// happens.
    /// </summary>
    public void GenerateParty(CharacterStatManager.Data[] partyData, Transform parent, float startingX, UnityAction action = null)
    {
        // Cached for the rest of the battle; every stage-type branch in this class reads this
        // field.
        m_StageType = (ENUM.StageType)(int)GameplayManager.Instance.StageData.type;

        int count = 0;
        for (int i = 0; i < partyData.Length; i++)
        {
            var id = (string)partyData[i].id;
            var modelID = (string)DataManager.Instance.GetCharacterData(id).model_id;
            var tempAI = PopulateAI(partyData[i], parent);
            // The write-back lets callers holding partyData reach the created unit.
            partyData[i].ai = tempAI;
            tempAI.SetIsPlayer(true);
            tempAI.SetFavoriteLevel((int)partyData[i].favoriteLV);
            tempAI.SetOther(DataManager.Instance.OtherBonus(id, (int)partyData[i].favoriteLV));
            // HP is computed after level, stats and bonuses are set on the unit, because MaxHP
            // reads them through ConvertToData(tempAI).
            var HP = CharacterStatManager.Instance.MaxHP(CharacterStatManager.Instance.ConvertToData(tempAI));
            tempAI.SetHP(Mathf.RoundToInt(HP));
            tempAI.SetMaxHP(Mathf.RoundToInt(HP));

            // Callbacks run in whatever order the loads finish, and registration happens here, so
            // m_PlayerAIDict insertion order follows load completion rather than array order.
            tempAI.LoadSpine(modelID, () =>
            {
                m_PlayerAIDict.Add(id, tempAI);
                tempAI.gameObject.SetActive(true);
                tempAI.Idle();
                // Leaves the unit in State.None after Idle(); when it has no target, AIFunction
                // later calls ChangeState(Idle), whose handler in OnStateChange searches for
                // targets.
                tempAI.ChangeState(BasicAI.State.None);
                var hp = HPBar.Add(tempAI);
                // The HP bar follows later HP changes through onHP; its initial fill is the max
                // HP, with the boss flag off for party units.
                tempAI.onHP += hp.OnHP;
                hp.SetHP(tempAI.MaxHP, false);

                count++;
                // count is shared by all callbacks of this call, so only the final load triggers
                // sorting.
                if (count >= partyData.Length)
                {
                    StartCoroutine(SortPartyPos(ENUM.PlayerType.Player, startingX));
                    if (action != null) action();
                }
            });
        }
    }

    /// <summary>
    /// Builds one wave of enemies off screen and registers the wave under its number only when
    /// every model has loaded; positioning and reveal are left to SortPartyPos(Enemy), which must
    /// run after this completes. Calling it twice for the same wave makes the final Add throw.
    /// </summary>
    public void GenerateEnemy(APIClass.Master_Data.Enemy_Group_Data.Enemy_List[] party, int wave, Transform parent, float startingX, UnityAction action = null)
    {
        int count = 0;
        var tempDict = new Dictionary<string, BasicAI>();
        for (int i = 0; i < party.Length; i++)
        {
            var info = CharacterStatManager.Instance.ConvertToData(party[i]);
            // The index suffix keeps keys unique when the same character appears more than once in
            // a wave, e.g. two copies of id "x" become "x_0" and "x_1".
            var id = (string)info.id + "_" + i;
            var modelID = (string)DataManager.Instance.GetCharacterData((string)info.id).model_id;
            var tempAI = PopulateAI(info, parent);
            tempAI.SetIsPlayer(false);
            // Order comes from the wave data's position and later selects the slot in SortPartyPos
            // instead of the list index.
            tempAI.SetOrder((int)party[i].position);
            tempAI.SetType((int)party[i].type);
            tempAI.SetFavoriteLevel((int)info.favoriteLV);
            tempAI.SetAdjustment(info.adjustment);
            tempAI.SetOther(info.other);
            var HP = CharacterStatManager.Instance.MaxHP(CharacterStatManager.Instance.ConvertToData(tempAI));
            tempAI.SetHP(Mathf.RoundToInt(HP));
            tempAI.SetMaxHP(Mathf.RoundToInt(HP));
            // The same type value 23 also triggers the warning and the boss-wave flag at spawn
            // time in SortPartyPos.
            var isBoss = (int)party[i].type == 23;

            tempAI.LoadSpine(modelID, () =>
            {
                tempDict.Add(id, tempAI);
                // Parked far off screen until SortPartyPos moves it into its slot.
                tempAI.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-5000f, -5000f);
                tempAI.gameObject.SetActive(true);
                var hp = HPBar.Add(tempAI);
                tempAI.onHP += hp.OnHP;
                hp.SetHP(tempAI.MaxHP, isBoss);

                count++;
                // Units stay out of m_EnemyAIDict until the last load finishes, so
                // GetCurrentWavePower, EnemyCheck and sorting never see a partial wave.
                if (count >= party.Length)
                {
                    m_EnemyAIDict.Add(wave, tempDict);
                    if (action != null) action();
                }
            });
        }
    }

    /// <summary>
    /// Same flow as GenerateParty, but the units are opponents (IsPlayer false), keyed in
    /// m_ArenaAIDict, and the final load calls SortPartyPos(Arena), which puts them in
    /// m_EnemyAIList extending to the right.
    /// </summary>
    public void GenerateArena(CharacterStatManager.Data[] arenaData, Transform parent, float startingX, UnityAction action = null)
    {
        int count = 0;
        for (int i = 0; i < arenaData.Length; i++)
        {
            var id = (string)arenaData[i].id;
            var modelID = (string)DataManager.Instance.GetCharacterData(id).model_id;
            var tempAI = PopulateAI(arenaData[i], parent);
            arenaData[i].ai = tempAI;
            tempAI.SetIsPlayer(false);
            tempAI.SetFavoriteLevel((int)arenaData[i].favoriteLV);
            tempAI.SetOther(arenaData[i].other);
            var HP = CharacterStatManager.Instance.MaxHP(CharacterStatManager.Instance.ConvertToData(tempAI));
            tempAI.SetHP(Mathf.RoundToInt(HP));
            tempAI.SetMaxHP(Mathf.RoundToInt(HP));

            tempAI.LoadSpine(modelID, () =>
            {
                m_ArenaAIDict.Add(id, tempAI);
                tempAI.gameObject.SetActive(true);
                tempAI.Idle();
                var hp = HPBar.Add(tempAI);
                tempAI.onHP += hp.OnHP;
                hp.SetHP(tempAI.MaxHP, false);

                count++;
                if (count >= arenaData.Length)
                {
                    StartCoroutine(SortPartyPos(ENUM.PlayerType.Arena, startingX));
                    if (action != null) action();
                }
            });
        }
    }

    /// <summary>
    /// Builds the support unit invisible (alpha 0) and off screen, outside every list and with no
    /// HP bar, so the per-frame code ignores it until CastSupport shows it. Its Spine model is
    /// loaded by the character id rather than a looked-up model id.
    /// </summary>
    public void GenerateSupport(APIClass.Support_Unit_Data data, Transform parent, UnityAction action = null)
    {
        var info = CharacterStatManager.Instance.ConvertToData(data);
        var id = (string)info.id;
        var tempAI = PopulateAI(info, parent);
        m_SupportAI = tempAI;
        tempAI.SetIsPlayer(true);
        tempAI.SetAlpha(0f);
        tempAI.SetFavoriteLevel((int)info.favoriteLV);
        tempAI.SetOther(data.addition_ability_info);
        var HP = CharacterStatManager.Instance.MaxHP(CharacterStatManager.Instance.ConvertToData(tempAI));
        tempAI.SetHP(Mathf.RoundToInt(HP));
        tempAI.SetMaxHP(Mathf.RoundToInt(HP));

        tempAI.LoadSpine(id, () =>
        {
            tempAI.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-5000f, -5000f);
            tempAI.gameObject.SetActive(true);
            tempAI.Idle();

            if (action != null) action();
        });
    }

    /// <summary>
    /// Creates a bare BasicAI carrying only level, star, quality, skill, equipment and favorite
    /// data, skipping PopulateAI: no model, skill registration, callbacks or speed subscription.
    /// action runs synchronously, unlike the other Generate methods.
    /// </summary>
    public void GenerateGuardianFakeAI(APIClass.Player_Guardian.Guardian_Data guardian, Transform parent, UnityAction action = null)
    {
        var info = CharacterStatManager.Instance.ConvertToData(guardian);

        var go = new GameObject("FakeGuardian");
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector2(-5000, -5000);
        go.transform.localScale = new Vector3(1, 1, 1);
        go.layer = LayerMask.NameToLayer("Battle");

        var ai = BasicAI.Add(go);
        ai.SetIsPlayer(true);
        ai.SetLevel((int)info.level);
        ai.SetStarLevel((int)info.starLV);
        ai.SetQualityLevel((int)info.qualityLV);
        ai.SetSkillLevel(info.skillLevel);
        ai.SetEquipInfo(info.equipInfo);
        ai.SetFavoriteLevel((int)info.favoriteLV);
        ai.SetType(999);

        m_GuardianAI = ai;

        if (action != null) action();
    }

    /// <summary>
    /// Player units start both their own cooldown and their skill cooldowns. In arena stages the
    /// opponents in EnemyAI_List get skill cooldowns here too, while wave enemies get theirs when
    /// their spawn effect finishes in SortPartyPos.
    /// </summary>
    public void StartCD()
    {
        foreach (var ai in PlayerAI_List)
        {
            ai.StartCD();
            SkillManager.Instance.StartSkillCD(ai);
        }

        if (m_StageType == ENUM.StageType.Arena)
        {
            foreach (var ai in EnemyAI_List)
            {
                SkillManager.Instance.StartSkillCD(ai);
            }
        }
    }

    /// <summary>
    /// Covers both lists and the support unit if present; the guardian is not included.
    /// </summary>
    public void Pause(bool isPause)
    {
        foreach (var ai in PlayerAI_List)
        {
            ai.Pause(isPause);
        }

        foreach (var ai in EnemyAI_List)
        {
            ai.Pause(isPause);
        }

        if (m_SupportAI != null)
            m_SupportAI.Pause(isPause);
    }

    public int PlayerDeathCount()
    {
        int deathCount = 0;
        foreach (var ai in PlayerAI_List)
        {
            if (ai.IsDead)
                deathCount++;
        }

        return deathCount;
    }
    #endregion

    #region Private Method

    /// <summary>
    /// Sums Power over every unit in the current wave's dictionary, dead ones included; it indexes
    /// m_EnemyAIDict directly, so the current wave must be registered.
    /// </summary>
    private int GetCurrentWavePower()
    {
        int powerSum = 0;
        foreach (var id in m_EnemyAIDict[GameplayManager.Instance.Wave].Keys)
        {
            var info = CharacterStatManager.Instance.ConvertToData(m_EnemyAIDict[GameplayManager.Instance.Wave][id]);
            powerSum += CharacterStatManager.Instance.Power(info);
        }
        return powerSum;
    }

    /// <summary>
    /// Shared construction step for every Generate method except the guardian: creates a GameObject
    /// named after the id on the Battle layer under parent, adds BasicAI, copies base stats, then
    /// registers skills. Stats must be set before SetCost and the Register calls because those read
    /// the unit. It also routes the unit's state, animation, death and event callbacks into this
    /// manager and subscribes it to speed changes, applying the current time scale so a unit
    /// created mid-battle matches.
    /// </summary>
    private BasicAI PopulateAI(CharacterStatManager.Data data, Transform parent)
    {
        var temp = new GameObject((string)data.id);
        temp.name = (string)data.id;
        temp.transform.SetParent(parent);
        temp.transform.localPosition = Vector3.zero;
        temp.transform.localScale = new Vector3(1, 1, 1);
        temp.layer = LayerMask.NameToLayer("Battle");
        var ai = BasicAI.Add(temp);
        ai.SetID((string)data.id);
        ai.SetLevel((int)data.level);
        ai.SetStarLevel((int)data.starLV);
        ai.SetQualityLevel((int)data.qualityLV);
        ai.SetSkillLevel(data.skillLevel);
        ai.SetEquipInfo(data.equipInfo);
        ai.SetCost(SkillManager.Instance.GetSkill2Cost(ai));
        SkillManager.Instance.RegisterSkill(ai);
        SkillManager.Instance.RegisterPassiveSkill(ai);
        ai.onStateChange = OnStateChange;
        ai.onAnimationComplete = OnAnimationComplete;
        ai.onDeath = OnDeath;
        ai.onEvent = OnEvent;
        GameplayManager.Instance.onSpeed += ai.OnSpeed;
        ai.SetSpeed(GameplayManager.Instance.TimeScale);
        return ai;
    }

    /// <summary>
    /// Marks both sides ready; Update drives player and arena units only after m_IsPlayerReady is
    /// true.
    /// </summary>
    public void SetReady()
    {
        m_IsPlayerReady = true;
        m_IsEnemyReady = true;
    }

    /// <summary>
    /// Marks only the player side; m_IsEnemyReady stays as SortPartyPos last set it.
    /// </summary>
    public void SetPlayerReady()
    {
        m_IsPlayerReady = true;
    }

    /// <summary>
    /// Returns the player unit with the largest x. Player slots extend left from startingX
    /// (direction -1 in SortPartyPos), so this is the unit furthest forward; null for an empty
    /// list.
    /// </summary>
    public BasicAI GetFrontAI()
    {
        BasicAI aiTemp = null;
        float prevX = float.MinValue;
        foreach (var ai in m_PlayerAIList)
        {
            var posX = ai.Position.x;
            if (posX > prevX)
            {
                prevX = posX;
                aiTemp = ai;
            }
        }
        return aiTemp;
    }

    /// <summary>
    /// True when no player unit is dead, including when the list is empty.
    /// </summary>
    public bool IsAllAlive()
    {
        foreach (var ai in m_PlayerAIList)
        {
            if (ai.IsDead)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Checks every wave still held in m_EnemyAIDict; waves removed by EnemyCheck no longer count,
    /// so an empty dictionary yields true.
    /// </summary>
    public bool IsAllEnemyDead()
    {
        foreach (var wave in m_EnemyAIDict.Keys)
        {
            foreach (var id in m_EnemyAIDict[wave].Keys)
            {
                if (!m_EnemyAIDict[wave][id].IsDead)
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Moves the support unit to the camera rect's position and draws it one sorting order above
    /// the highest player unit, then, after the spawn effect, makes it visible and starts its
    /// casting. Requires GenerateSupport's load to have completed and m_SupportAI to still be set.
    /// </summary>
    public void CastSupport()
    {
        m_SupportAI.Self_Rect.anchoredPosition = GameplayManager.Instance.GetCameraRect().anchoredPosition;
        m_SupportAI.SetSortingOrder(TargetManager.Instance.GetMaxSortingOrder(m_PlayerAIList.ToArray()) + 1);
        EffectManager.Instance.CastSpineEffect("battle_spawn_0", null, m_SupportAI, "start", string.Empty, 0, string.Empty, () =>
        {
            m_SupportAI.SetAlpha(1);
            GameplayManager.Instance.Casting(m_SupportAI);
            SkillManager.Instance.PreCastSkill2(m_SupportAI);
        });
    }

    /// <summary>
    /// Maps each player unit's id to whether it is alive; Add throws if two units share an id.
    /// </summary>
    public Dictionary<string, bool> GetPlayerState()
    {
        var pack = new Dictionary<string, bool>();
        foreach (var ai in m_PlayerAIList)
        {
            pack.Add(ai.ID, !ai.IsDead);
        }

        return pack;
    }

    /// <summary>
    /// Places a side's units in numbered slots and fills the matching list. For Player and Arena,
    /// melee units come first, each group ordered by descending power, and the slot is the
    /// placement order. For Enemy, the slot is each unit's Order; units are revealed through a
    /// spawn effect 0.25 s apart, and m_IsEnemyReady turns true once all effects finish, which
    /// keeps player units moving forward in the meantime. Afterwards entry passives run for the
    /// placed list and battle debuffs for the opposite side.
    /// </summary>
    public IEnumerator SortPartyPos(ENUM.PlayerType type, float startingX, UnityAction action = null)
    {
        // set AIManager isn't ready for enemy
        if (type == ENUM.PlayerType.Enemy) m_IsEnemyReady = false;

        var meleeDict = new Dictionary<string, float>();
        var rangeDict = new Dictionary<string, float>();

        var count = 0;
        // Enemy calls also get m_ArenaAIDict here, but the enemy paths read m_EnemyAIDict instead.
        var tempDict = type == ENUM.PlayerType.Player ? m_PlayerAIDict : m_ArenaAIDict;

        // Sort Party melee & range with power 
        if (type == ENUM.PlayerType.Player || type == ENUM.PlayerType.Arena)
        {
            foreach (var id in tempDict.Keys)
            {
                var key = id;
                var info = CharacterStatManager.Instance.ConvertToData(tempDict[key]);
                // Example: MaxHP 1000, p_def 50 and m_def 30 give 1080, so a melee unit at 1080 is
                // placed before a melee unit at 900.
                var sumPower = CharacterStatManager.Instance.MaxHP(info) + CharacterStatManager.Instance.StatValue(info, ENUM.StatType.p_def) + CharacterStatManager.Instance.StatValue(info, ENUM.StatType.m_def);

                // Range is looked up by character id; 1 or below counts as melee.
                if (DataManager.Instance.GetCharacterRange(key) <= 1)
                    meleeDict.Add(key, sumPower);
                else
                    rangeDict.Add(key, sumPower);
            }

            // order by power descending
            meleeDict = meleeDict.OrderByDescending(pair => pair.Value).ToDictionary(pair => pair.Key, pair => pair.Value);
            rangeDict = rangeDict.OrderByDescending(pair => pair.Value).ToDictionary(pair => pair.Key, pair => pair.Value);

            // sum of count
            count = meleeDict.Count + rangeDict.Count;
        }
        // Reset enemy List
        else if (type == ENUM.PlayerType.Enemy)
        {
            m_EnemyAIList.Clear();
            // The count comes from the current wave, which GenerateEnemy must already have
            // registered.
            count = m_EnemyAIDict[GameplayManager.Instance.Wave].Count;
        }

        int targetCount = 0;
        // Arena units also go into m_EnemyAIList because only the Player type selects the player
        // list; enemyList is the other side, used for the debuff check at the end.
        var targetList = type == ENUM.PlayerType.Player ? m_PlayerAIList : m_EnemyAIList;
        var enemyList = type == ENUM.PlayerType.Player ? m_EnemyAIList : m_PlayerAIList;
        for (int i = 0; i < count; i++)
        {
            // Add ai to ai list process
            string id = string.Empty;

            // Sort process for Player Party or Arena Party
            if (type == ENUM.PlayerType.Player || type == ENUM.PlayerType.Arena)
            {
                // add melee first
                if (meleeDict.Count > 0)
                {
                    // Takes the first remaining melee entry; all melee units are used before any
                    // range unit, so the front slots go to melee.
                    id = meleeDict.ElementAt(0).Key;
                    targetList.Add(tempDict[id]);
                    meleeDict.Remove(id);
                }
                // add range
                else if (rangeDict.Count > 0)
                {
                    id = rangeDict.ElementAt(0).Key;
                    targetList.Add(tempDict[id]);
                    rangeDict.Remove(id);
                }
            }

            // Sort process for Enemy Party
            else if (type == ENUM.PlayerType.Enemy)
            {
                // Enemies are visited in dictionary order, but the x/y slot below comes from the
                // unit's Order.
                id = m_EnemyAIDict[GameplayManager.Instance.Wave].ElementAt(i).Key;
                m_EnemyAIList.Add(m_EnemyAIDict[GameplayManager.Instance.Wave].ElementAt(i).Value);
            }

            // set position and offset process
            var aiRect = type == ENUM.PlayerType.Player || type == ENUM.PlayerType.Arena ?
                         tempDict[id].gameObject.GetComponent<RectTransform>() :
                         m_EnemyAIDict[GameplayManager.Instance.Wave][id].gameObject.GetComponent<RectTransform>();
            // Players extend left from startingX, arena and enemy units extend right.
            var direction = type == ENUM.PlayerType.Player ? -1 : 1;
            var index = type == ENUM.PlayerType.Player || type == ENUM.PlayerType.Arena ?
                        i :
                        m_EnemyAIDict[GameplayManager.Instance.Wave][id].Order;
            // Example for a player with startingX 0: slot 0 at (0, -50), slot 1 at (-150, -200),
            // slot 2 at (-300, -125), slot 3 at (-450, -50), slot 4 at (-600, -200); an enemy with
            // Order 2 and startingX 100 lands at (400, -125).
            var targetPos = new Vector2(startingX + GROUP_GAP * index * direction, 0);
            targetPos.y = index == 2 ? -125f :
                            index == 1 || index == 4 ? -200f :
                            STARTING_POS_Y;
            var offset = 0f;
            // Per-slot x offsets are 0, 150, 75, 225 and 300 for slots 0 to 4; any other slot gets
            // 0.
            switch (index)
            {
                case 1:
                    offset = GROUP_GAP;
                    break;
                case 2:
                    offset = GROUP_GAP * 0.5f;
                    break;
                case 3:
                    offset = GROUP_GAP * 1.5f;
                    break;
                case 4:
                    offset = GROUP_GAP * 2f;
                    break;
            }

            // set position and offset for Player Party and Arena Party
            if (type == ENUM.PlayerType.Player || type == ENUM.PlayerType.Arena)
            {
                tempDict[id].SetOffsetX(offset);
                tempDict[id].SetOffsetY(targetPos);
                // Order is stored one-based for party units, while enemies keep the Order from the
                // wave data.
                tempDict[id].SetOrder(index + 1);
                aiRect.anchoredPosition = targetPos;
            }
            // set position and offset for Enemy Party
            else if (type == ENUM.PlayerType.Enemy)
            {
                m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetOffsetX(offset);
                m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetOffsetY(targetPos);
                // Hidden until its spawn effect completes.
                m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetAlpha(0);
                aiRect.anchoredPosition = targetPos;
                m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetSortingOrder();

                // spawn spine effect
                EffectManager.Instance.CastSpineEffect("battle_spawn_0", null, m_EnemyAIDict[GameplayManager.Instance.Wave][id], "start", string.Empty, 0, string.Empty, () =>
                {
                    // The callback reads the current wave from GameplayManager again, so id is
                    // resolved against whatever wave is current when the effect finishes.
                    m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetAlpha(1);
                    // EnemyAIFuction processes only spawn-ready units.
                    m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetIsSpanwReady();

                    if (m_EnemyAIDict[GameplayManager.Instance.Wave][id].Type == 23)
                    {
                        // warning
                        var battlePanel = PanelManager.Instance.GetPanelScript<Gameplay_Main>(ENUM.GamePanelType.Gameplay, ENUM.PanelType.Main);
                        // Warning gets the unit's id and the summed power of the whole current
                        // wave.
                        battlePanel.Warning(m_EnemyAIDict[GameplayManager.Instance.Wave][id].ID, GetCurrentWavePower());
                        GameplayManager.Instance.SetIsBossWave(true);
                    }
                    SkillManager.Instance.StartSkillCD(m_EnemyAIDict[GameplayManager.Instance.Wave][id]);

                    if (action != null)
                    {
                        // action fires once, after the first spawn effect to finish, and is then
                        // cleared so later callbacks skip it.
                        action();
                        action = null;
                    }

                    targetCount++;
                    // targetCount counts finished effects: with 3 enemies, m_IsEnemyReady becomes
                    // true after the third callback, whatever order they finish in.
                    if (targetCount >= count)
                    {
                        m_IsEnemyReady = true;
                    }
                });

                // Staggers enemy spawns by 0.25 s; the Player and Arena paths never yield, so they
                // complete in a single step of the coroutine.
                yield return new WaitForSeconds(0.25f);
            }
        }

        // Runs once every unit of this call has been placed and added to targetList.
        foreach (var ai in targetList)
        {
            SkillManager.Instance.CheckEntryPassiveSkill(ai);
        }

        foreach (var ai in enemyList)
        {
            SkillManager.Instance.CheckBattleDebuffSkill(ai);
        }
    }

    /// <summary>
    /// Maps slots 0 to 4 to fixed pairs of values; any other index returns zero.
    /// </summary>
    private Vector2 GetOffsetY(int index)
    {
        switch (index)
        {
            default:
                return Vector2.zero;
            case 0:
                return new Vector2(CLAMP_Y_TOP, -190f);
            case 1:
                return new Vector2(STARTING_POS_Y, CLAMP_Y_BOT);
            case 2:
                return new Vector2(0, - 240);
            case 3:
                return new Vector2(25, -215);
            case 4:
                return new Vector2(-25, -265);
        }
    }

    /// <summary>
    /// Collects the other units in targetList within half a group gap horizontally and 77
    /// vertically (after flooring) of fromAI. Only when two or more overlap does it push each of
    /// them 50 up or down, away from fromAI, and recheck its target distance. Example: fromAI at
    /// (0, -50) with units at (30, -20) and (-40, -100): both collide, and the first moves to y 30,
    /// the second to y -150. A unit at exactly fromAI's y is pushed down.
    /// </summary>
    private void CheckPos(BasicAI fromAI, List<BasicAI> targetList)
    {
        var collider = new List<BasicAI>();
        foreach (var target in targetList)
        {
            if (target != fromAI)
            {
                var toPos = new Vector2(fromAI.Position.x, fromAI.Position.y);
                var distX = Mathf.Abs(fromAI.Position.x - target.Position.x);
                var distY = Mathf.Abs(fromAI.Position.y - target.Position.y);

                if (distX <= GROUP_GAP * 0.5f && Mathf.FloorToInt(distY) <= 77)
                {
                    collider.Add(target);
                }
            }
        }

        if (collider.Count >= 2)
        {
            foreach (var ai in collider)
            {
                if (ai.Position.y - fromAI.Position.y > 0)
                {
                    ai.SetOffsetY(new Vector2(ai.Position.x, ai.Position.y + CLAMP_Y_TOP));
                }
                else
                {
                    ai.SetOffsetY(new Vector2(ai.Position.x, ai.Position.y - CLAMP_Y_TOP));
                }
                ai.CheckTargetDistance(true);
            }
        }
    }

    /// <summary>
    /// Runs every frame before behaviour: each ready unit refreshes its sorting order and resolves
    /// overlaps with its own side only.
    /// </summary>
    private void CheckSortingOrder()
    {
        foreach (var ai in m_PlayerAIList)
        {
            if (ai.IsReady)
            {
                ai.SetSortingOrder();
                CheckPos(ai, m_PlayerAIList);
            }
        }
        foreach (var ai in m_EnemyAIList)
        {
            if (ai.IsReady)
            {
                ai.SetSortingOrder();
                CheckPos(ai, m_EnemyAIList);
            }
        }
    }

    /// <summary>
    /// Returns the first unit whose Order matches, or null.
    /// </summary>
    private BasicAI GetAIFromOrder(int order, List<BasicAI> targetList)
    {
        foreach (var ai in targetList)
        {
            if (ai.Order == order) return ai;
        }
        return null;
    }

    /// <summary>
    /// Only Idle is handled, and not once the game has ended. A unit with no target, or whose first
    /// target is dead, starts searching: it looks up its attack skill's first effect and asks
    /// TargetManager for targets, keeping them only if the first is alive. Otherwise it starts
    /// attacking.
    /// </summary>
    private void OnStateChange(BasicAI ai, BasicAI.State state)
    {
        switch (state)
        {
            case BasicAI.State.Idle:
                {
                    if (GameplayManager.Instance.GameState != GameplayManager.State.End)
                    {
                        // && binds before ||, so this reads: TargetAIs is null, or it is non-empty
                        // with a dead first entry; a non-null empty array goes to StartAttack.
                        if (ai.TargetAIs == null || ai.TargetAIs.Length > 0 && ai.TargetAIs[0].IsDead)
                        {
                            ai.SetIsSearching(true);
                            var skill = SkillManager.Instance.GetCharAttackSkill(ai.ID);
                            var data = SkillManager.Instance.GetSkillData((string)skill.skill_id);
                            // A skill without effect ids leaves the unit searching with no target;
                            // AIFunction's searching branch then clears the flag.
                            if (data.skill_effect_id != null && data.skill_effect_id.Length > 0)
                            {
                                var effectData = SkillManager.Instance.GetAttackEffect((string)data.skill_effect_id[0]);
                                var target = TargetManager.Instance.GetTarget(ai, effectData);
                                if (target != null && target.Length > 0 && !target[0].IsDead)
                                {
                                    ai.SetTargetAI(target);
                                }
                            }
                        }
                        else
                        {
                            ai.StartAttack();
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Basic attack, skill_1, skill_3 and hurt animations return the unit to idle unless it is in
    /// its skill_2 phase; skill_2 and skill_6 end casting. Other animation names are ignored.
    /// </summary>
    private void OnAnimationComplete(BasicAI ai, string animationName)
    {
        switch (animationName)
        {
            case "attack":
                ResetAIState(ai);
                break;
            case "skill_1":
                ResetAIState(ai);
                break;
            case "skill_2":
            case "skill_6":
                // Matches the finish_casting rule in OnEvent: players, and in arena stages every
                // unit, report the end of casting to GameplayManager.
                if (ai.IsPlayer || m_StageType == ENUM.StageType.Arena)
                    GameplayManager.Instance.FinishCasting(ai);
                ai.SetSkill_2();
                ai.SetIsCasting(false);
                ai.Idle();
                // The support unit leaves after its one skill: a death effect plays, then it dies
                // and the field is cleared.
                if (ai == m_SupportAI)
                {
                    EffectManager.Instance.CastSpineEffect("battle_death_0", null, ai, "start", string.Empty, 0, string.Empty, () =>
                    {
                        ai.Death();
                        m_SupportAI = null;
                    });
                }
                break;
            case "skill_3":
                ResetAIState(ai);
                break;
            case "hurt":
                ResetAIState(ai);
                break;

        }
    }

    /// <summary>
    /// Keeps a unit in its skill_2 phase from being sent to idle by the end of a shorter animation.
    /// </summary>
    private void ResetAIState(BasicAI ai)
    {
        if (!ai.IsSkill_2)
            ai.Idle();
    }

    /// <summary>
    /// Spine events: hit applies on-hit effects, finish_casting plays the character's casting voice
    /// (when set) and removes the mask for players or arena units, and any other event name goes to
    /// SkillManager.CheckEffect as an effect trigger.
    /// </summary>
    private void OnEvent(BasicAI ai, string eventName)
    {
        switch (eventName)
        {
            case "hit":
                SkillManager.Instance.CheckOnHitEffect(ai);
                break;
            case "finish_casting":
                if (ai.IsPlayer || m_StageType == ENUM.StageType.Arena)
                {
                    var eva_id = DataManager.Instance.GetCharacterData(ai.ID).battle_voice_2;
                    if (Utility.StringCheck(eva_id))
                        AudioManager.Instance.PlayVoice(eva_id);
                    GameplayManager.Instance.SetMask(false);
                }
                break;
            default:
                SkillManager.Instance.CheckEffect(ai, eventName);
                break;
        }
    }

    /// <summary>
    /// Status and condition entries are removed at once; everything else waits for the death
    /// effect. In the callback, non-arena enemies may drop loot, the unit dies, both sides are
    /// checked for battle end, the dead unit's side re-checks passives, and a death voice may play.
    /// </summary>
    private void OnDeath(BasicAI ai)
    {
        StatusManager.Instance.RemoveAI(ai);
        ConditionManager.Instance.RemoveAI(ai);

        EffectManager.Instance.CastSpineEffect("battle_death_0", null, ai, "start", string.Empty, 0, string.Empty, () =>
        {
            // ai != null uses Unity's overloaded comparison, which is false for a destroyed
            // component, so the unit being destroyed during the effect skips loot.
            if (m_StageType != ENUM.StageType.Arena && !ai.IsPlayer && ai != null && ai.GetComponent<RectTransform>() != null)
            {
                LootCheck(ai.Position);
            }
            if (ai != null)
                ai.Death();
            // EnemyCheck runs first, so when both sides are wiped out EndGame(true) is called
            // before EndGame(false).
            EnemyCheck();
            PlayerCheck();
            PassiveCheck(ai);
            if (ai != null)
                PlayDeathVoice(ai.ID);
        });
    }

    /// <summary>
    /// Plays the character's death voice unless one played within the last 5 s; the sequence is
    /// only a 5 s timer that kills itself. Example: deaths at 0 s, 2 s and 6 s play voices at 0 s
    /// and 6 s.
    /// </summary>
    private void PlayDeathVoice(string id)
    {
        string die_info = DataManager.Instance.GetCharacterData(id).battle_voice_3;
        if (Utility.StringCheck(die_info))
        {
            var flag = m_DeathVocieSequence == null || m_DeathVocieSequence != null && !m_DeathVocieSequence.IsPlaying();
            if (flag)
            {
                AudioManager.Instance.PlayVoice(die_info);
                m_DeathVocieSequence = DOTween.Sequence();
                m_DeathVocieSequence.AppendInterval(5f).AppendCallback(() =>
                {
                    m_DeathVocieSequence.Kill();
                });
            }
        }
    }

    /// <summary>
    /// Arena stages never drop loot. Before the final wave each enemy death that reaches here calls
    /// CheckLoot; in the final wave it is called, with true, only when no final-wave enemy is left
    /// alive, so only the last kill triggers it.
    /// </summary>
    private void LootCheck(Vector2 targetPos)
    {
        var currentWave = GameplayManager.Instance.Wave;
        var maxWave = GameplayManager.Instance.MaxWave;
        switch (m_StageType)
        {
            case ENUM.StageType.Arena:
                break;
            default:
                if (currentWave < maxWave)
                {
                    LootManager.Instance.CheckLoot(targetPos);
                }
                else
                {
                    if (AliveCount() <= 0)
                        LootManager.Instance.CheckLoot(targetPos, true);
                }
                break;
        }
    }

    /// <summary>
    /// Re-evaluates four cast-type passives for every unit on the dead unit's side; the loop does
    /// not skip dead units.
    /// </summary>
    private void PassiveCheck(BasicAI targetAI)
    {
        var aiList = targetAI.IsPlayer ? AIManager.Instance.PlayerAI_List : AIManager.Instance.EnemyAI_List;
        foreach (var ai in aiList)
        {
            SkillManager.Instance.CheckPassiveSkill(ai, SkillManager.SkillCastType.Contains_1);
            SkillManager.Instance.CheckPassiveSkill(ai, SkillManager.SkillCastType.Contains_2);
            SkillManager.Instance.CheckPassiveSkill(ai, SkillManager.SkillCastType.Contains_3);
            SkillManager.Instance.CheckPassiveSkill(ai, SkillManager.SkillCastType.Contains_4);
        }
    }

    /// <summary>
    /// Counts living units in the final wave (MaxWave); 0 if that wave is not registered or has
    /// been removed.
    /// </summary>
    private int AliveCount()
    {
        int aliveCount = 0;
        var max = GameplayManager.Instance.MaxWave;
        if (m_EnemyAIDict.ContainsKey(max))
        {
            foreach (var id in m_EnemyAIDict[max].Keys)
            {
                if (!m_EnemyAIDict[max][id].IsDead)
                    aliveCount++;
            }
        }

        return aliveCount;
    }

    /// <summary>
    /// Outside arena, once every unit of the current wave is dead it destroys them, removes the
    /// wave and clears the list; victory follows whenever no wave entries remain. In arena, victory
    /// follows when every unit in EnemyAI_List is dead, which also holds for an empty list.
    /// </summary>
    private void EnemyCheck()
    {
        switch (m_StageType)
        {
            default:
                if (m_EnemyAIDict.ContainsKey(GameplayManager.Instance.Wave))
                {
                    foreach (var id in m_EnemyAIDict[GameplayManager.Instance.Wave].Keys)
                    {
                        if (!m_EnemyAIDict[GameplayManager.Instance.Wave][id].IsDead)
                            return;
                    }

                    // Destroy runs only after the first loop found no survivor.
                    foreach (var id in m_EnemyAIDict[GameplayManager.Instance.Wave].Keys)
                    {
                        m_EnemyAIDict[GameplayManager.Instance.Wave][id].Destroy();
                    }
                    m_EnemyAIDict.Remove(GameplayManager.Instance.Wave);
                    m_EnemyAIList.Clear();
                }

                // Example: with waves 1 and 2 both registered, clearing wave 1 leaves one entry
                // and no win; clearing wave 2 afterwards empties the dictionary and calls
                // EndGame(true).
                if (m_EnemyAIDict.Count <= 0)
                {
                    GameplayManager.Instance.EndGame(true);
                }
                break;
            case ENUM.StageType.Arena:
                foreach (var ai in EnemyAI_List)
                {
                    if (!ai.IsDead) return;
                }

                GameplayManager.Instance.EndGame(true);
                break;
        }
    }

    /// <summary>
    /// Defeat when every player unit is dead; an empty list also counts as defeat.
    /// </summary>
    private void PlayerCheck()
    {
        foreach (var ai in PlayerAI_List)
        {
            if (!ai.IsDead) return;
        }

        GameplayManager.Instance.EndGame(false);
    }

    /// <summary>
    /// Per-frame decision for each unit in a party dictionary, skipped for null or dead units,
    /// while any unit is casting, and during a unit's skill_2 phase. Branches are tried in order:
    /// death check, moving forward, chasing a searched target, attacking, and falling back to idle.
    /// targetList is the opposing side: the enemy list for the player dictionary, the player list
    /// for the arena dictionary.
    /// </summary>
    private void AIFunction(Dictionary<string, BasicAI> targetDict)
    {
        var targetList = targetDict == m_PlayerAIDict ? m_EnemyAIList : m_PlayerAIList;
        foreach (var id in targetDict.Keys)
        {
            if (targetDict[id] != null && !targetDict[id].IsDead && !GameplayManager.Instance.IsCasting && !targetDict[id].IsSkill_2)
            {
                // dead check
                if (targetDict[id].HP <= 0 && !targetDict[id].IsDead)
                {
                    targetDict[id].Stop();
                    targetDict[id].CheckDeath();
                }
                // move forward
                else if (GameplayManager.Instance.GameState == GameplayManager.State.Ready || (targetList.Count <= 0 && GameplayManager.Instance.GameState != GameplayManager.State.End || !m_IsEnemyReady))
                {
                    // Moves forward while the game is in Ready, while no opponents exist before
                    // the end, or while an enemy wave is still spawning; && binds before ||, so
                    // the last condition applies in any game state.
                    targetDict[id].MoveForward();
                }
                // has dizzy or skill_1 effect state
                else if (targetDict[id].IsSearching && !StatusManager.Instance.HasDisableStatus(targetDict[id]))
                {
                    if (targetDict[id].TargetAIs != null && targetDict[id].TargetAIs.Length > 0 && !targetDict[id].TargetAIs[0].IsDead)
                    {
                        // Searching units chase their first target; if it is gone or dead the flag
                        // is cleared and a later frame takes another branch.
                        targetDict[id].MoveToward(targetDict[id].TargetAIs[0].Position);
                    }
                    else
                    {
                        targetDict[id].SetIsSearching(false);
                    }
                }
                // check attack
                else if (targetDict[id].TargetAIs != null && targetDict[id].TargetAIs.Length > 0 && !targetDict[id].TargetAIs[0].IsDead && !StatusManager.Instance.HasDisableStatus(targetDict[id]) && !targetDict[id].IsCasting)
                {
                    targetDict[id].CheckTargetDistance();
                }
                // IDLE state
                else if (targetDict[id].TargetAIs == null || targetDict[id].TargetAIs != null && targetDict[id].TargetAIs.Length > 0 && targetDict[id].TargetAIs[0].IsDead && !targetDict[id].IsCasting)
                {
                    // A null target list goes through ChangeState(Idle), while a dead first target
                    // only calls Idle().
                    if (targetDict[id].TargetAIs == null)
                        targetDict[id].ChangeState(BasicAI.State.Idle);
                    else
                        targetDict[id].Idle();
                }
            }
        }
    }

    /// <summary>
    /// Drives wave enemies only while the game is in Start and the stage is not arena; arena
    /// opponents run through AIFunction instead. Unlike AIFunction it has no move-forward branch
    /// and does not check IsSkill_2 or IsCasting before attacking. Processing stops at the first
    /// unit not yet spawn-ready, so units after it wait for a later frame.
    /// </summary>
    private void EnemyAIFuction()
    {
        if (GameplayManager.Instance.GameState == GameplayManager.State.Start && m_StageType != ENUM.StageType.Arena)
        {
            foreach (var ai in m_EnemyAIList)
            {
                if (!ai.IsSpawnReady) return;

                // dead check
                if (ai.HP <= 0 && !ai.IsDead)
                {
                    ai.Stop();
                    ai.CheckDeath();
                }
                else if (ai != null && !ai.IsDead && !GameplayManager.Instance.IsCasting)
                {
                    // has dizzy or skill_1 effect state
                    if (ai.IsSearching && !StatusManager.Instance.HasDisableStatus(ai))
                    {
                        if (ai.TargetAIs != null && ai.TargetAIs.Length > 0 && !ai.TargetAIs[0].IsDead)
                        {
                            ai.MoveToward(ai.TargetAIs[0].Position);
                        }
                        else
                        {
                            ai.SetIsSearching(false);
                        }
                    }
                    // check attack
                    else if (ai.TargetAIs != null && ai.TargetAIs.Length > 0 && !ai.TargetAIs[0].IsDead && !StatusManager.Instance.HasDisableStatus(ai))
                    {
                        ai.CheckTargetDistance();
                    }
                    // IDLE state
                    else if (ai.TargetAIs == null || ai.TargetAIs != null && ai.TargetAIs.Length > 0 && ai.TargetAIs[0].IsDead)
                    {
                        ai.Idle();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each frame runs overlap and sorting fixes first, then player and arena units once the player
    /// side is ready, then wave enemies.
    /// </summary>
    private void Update()
    {
        // Player AI Function
        CheckSortingOrder();
        if (m_IsPlayerReady)
        {
            AIFunction(m_PlayerAIDict);
            AIFunction(m_ArenaAIDict);
        }
        EnemyAIFuction();
    }
    #endregion
}
