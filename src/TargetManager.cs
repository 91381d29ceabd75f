using System.Collections.Generic;
using System.Linq;
using ElneRo;
using UnityEngine;
using APIClass;

/// <summary>
/// Picks the targets of an effect (Effect_Data): the side (target_faction: 0 the caster itself,
/// 1 its own side, 2 the other side), ordered by target_value_type (1 distance, 2 HP, 3 HP %,
/// 4 attack; anything else distance), ascending or, with value_sorting 1, descending, and the first
/// target_count of them (at least one).
/// </summary>
public class TargetManager : MonoBehaviourSingleton<TargetManager>
{
    public const int FACTION_SELF = 0;
    public const int FACTION_OWN = 1;
    public const int FACTION_ENEMY = 2;

    public BasicAI[] GetTarget(BasicAI from, Master_Data.Effect_Data effectData)
    {
        if (from == null || effectData == null)
        {
            return new BasicAI[0];
        }
        int faction = effectData.target_faction;
        if (faction == FACTION_SELF)
        {
            return new[] { from };
        }
        var candidates = Side(from, faction == FACTION_OWN).Where(ai => ai != null && !ai.IsDead && ai.gameObject.activeSelf).ToList();
        System.Func<BasicAI, float> key;
        switch ((int)effectData.target_value_type)
        {
            case 2:
                key = ai => ai.HP;
                break;
            case 3:
                key = ai => ai.MaxHP > 0 ? (float)ai.HP / ai.MaxHP : 0f;
                break;
            case 4:
                key = ai => CharacterStatManager.Instance.PhysicalAtk(CharacterStatManager.Instance.ConvertToData(ai));
                break;
            default:
                key = ai => Mathf.Abs(ai.Position.x - from.Position.x);
                break;
        }
        var ordered = (int)effectData.value_sorting == 1 ? candidates.OrderByDescending(key) : candidates.OrderBy(key);
        return ordered.Take(Mathf.Max(1, (int)effectData.target_count)).ToArray();
    }

    /// <summary>The units of the caster's side (own) or of the other side on the field.</summary>
    public List<BasicAI> Side(BasicAI from, bool own)
    {
        var players = AIManager.Instance.PlayerAI_List;
        var enemies = AIManager.Instance.EnemyAI_List.Where(ai => ai.IsSpawnReady || !IsWaveEnemy(ai)).ToList();
        return from.IsPlayer == own ? new List<BasicAI>(players) : enemies;
    }

    private static bool IsWaveEnemy(BasicAI ai)
    {
        return GameplayManager.Instance.StageData != null && (int)GameplayManager.Instance.StageData.type != (int)ENUM.StageType.Arena;
    }

    public int GetMaxSortingOrder(BasicAI[] ais)
    {
        int max = 0;
        if (ais != null)
        {
            foreach (var ai in ais)
            {
                if (ai != null && ai.SortingOrder > max) max = ai.SortingOrder;
            }
        }
        return max;
    }
}
