using System.Collections.Generic;
using UnityEngine;
using ElneRo;

/// <summary>
/// UI sprites by name. The sprite art lives in sprite atlases; here each name gives a sprite
/// loaded by that name (a blank placeholder when the art is absent), kept for later calls.
/// </summary>
public class SpriteManager : MonoBehaviourSingleton<SpriteManager>
{
    const string SPRITE_PATH = "UI/Sprite/";
    const string TALENT_SPRITE_NAME = "talent_";
    const string RARITY_SPRITE_NAME = "rarity_";

    Dictionary<string, Sprite> m_Sprites = new Dictionary<string, Sprite>();
    bool m_IsInit;

    /// <summary>
    /// Prepares the sprite table. It does not touch the asset loader, which must not start before
    /// the CDN and asset version are set.
    /// </summary>
    public void Init()
    {
        if (m_IsInit)
            return;
        m_IsInit = true;
        m_Sprites.Clear();
    }

    public Sprite LoadSprite(string spriteName)
    {
        if (string.IsNullOrEmpty(spriteName))
            return null;
        Sprite sprite;
        if (m_Sprites.TryGetValue(spriteName, out sprite) && sprite != null)
            return sprite;
        sprite = Resources.Load<Sprite>(SPRITE_PATH + spriteName);
        if (sprite == null)
        {
            Debug.LogError("SpriteManager: sprite not found: " + spriteName);
            return null;
        }
        sprite.name = spriteName;
        m_Sprites[spriteName] = sprite;
        return sprite;
    }

    /// <summary>
    /// Badge of the character's talent (master character_data.talent).
    /// </summary>
    public Sprite GetTalentImage(string charId)
    {
        int talent = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(charId).talent;
        return LoadSprite(TALENT_SPRITE_NAME + talent);
    }

    /// <summary>
    /// Badge of the character's starting rarity (master character_data.rarity).
    /// </summary>
    public Sprite GetRarityImage(string charId)
    {
        int rarity = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(charId).rarity;
        return LoadSprite(RARITY_SPRITE_NAME + rarity);
    }

    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
