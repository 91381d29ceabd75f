/*
 * Shows the result of an arena battle and returns to the Menu scene on a tap. SetInfo receives the
 * win flag, and In builds the UI before base.In shows the panel. The result sprite and a rotating
 * light reflect the win flag; the player's side comes from their leader unit and party, the enemy
 * side from the last arena enemy kept in DataManager, and one pooled slot is made per reward entry
 * of the challenge result. OnOut clears the sprite and returns the pooled slots.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_ArenaBattleResult : GamePanel
{
    public Image resultImage;
    public GameObject lightObj;
    public CharacterFrame selfCharScript;
    public Text selfPlayerNameText;
    public Text selfPowerText;
    public Text selfRankText;

    public CharacterFrame enemyCharScript;
    public Text enemyPlayerNameText;
    public Text enemyPowerText;
    public Text enemyRankText;

    public Text rewardTitleText;
    public GameObject rewardObj;

    public Text dropTitleText;
    public GameObject dropObj;

    public Text continueText;

    /// <summary>
    /// Child "ImageNode" of lightObj, found once in Awake and turned each frame by Update while the
    /// light is active.
    /// </summary>
    private Transform rotateLightTransform;

    /// <summary>
    /// Set by SetInfo and read when In builds the result image and light.
    /// </summary>
    private bool battleWin;

    private const string WIN_SPRITE_NAME = "common_icon_winner";
    private const string LOSE_SPRITE_NAME = "common_icon_fail";

    private const string ARENA_BATTLE_RESULT_REWARD_OBJECT_TAG = "ARENA_BATTLE_RESULT_REWARD_OBJECT_TAG";
    private const string ARENA_BATTLE_RESULT_DROP_OBJECT_TAG = "ARENA_BATTLE_RESULT_DROP_OBJECT_TAG";
    /// <summary>
    /// Hold the objects spawned from the pool so Reset can return them when the panel goes out.
    /// </summary>
    private List<GameObject> rewardObjList = new List<GameObject>();
    private List<GameObject> dropObjList = new List<GameObject>();

    void Awake()
    {
        rotateLightTransform = lightObj.transform.Find("ImageNode");
        // The listener is on the panel's own object, so a tap anywhere on it continues.
        EventListener.Get(gameObject).onClick = OnClickContinue;
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel()
    {
        rewardTitleText.text = Localization.GetString( "041000031" );
        dropTitleText.text = Localization.GetString( "025000044" );
        continueText.text = Localization.GetString( "009000028" );
    }

    public void OnClickContinue(GameObject clickedObj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con01");

        // The Arena panel type is handed to GameManager before the Menu scene load begins.
        MonoBehaviourSingleton<GameManager>.Instance.SetSceneAction(null, ENUM.GamePanelType.Arena);

        // LoadScene returns an enumerator, run here as a coroutine on this panel.
        StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
    }

    void Update()
    {
        CheckRotateTreasureBoxLightEffect();
    }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] must be present; it is converted with Utility.LoadBool, and SetInfo must run
        // before In for the result image to match.
        battleWin = Utility.LoadBool(_data[0]);
    }

    public override void In()
    {
        // The UI is filled before base.In so the panel appears with its data in place.
        RefreshUI();

        base.In();
    }

    protected override void OnOut()
    {
        Reset();
    }

    private void CheckRotateTreasureBoxLightEffect()
    {
        if ( lightObj.activeSelf )
        {
            // Turns 0.5 degrees per frame around -Z, so speed follows frame rate: at 60 frames per
            // second that is 30 degrees per second.
            rotateLightTransform.Rotate(new Vector3(0, 0, -1), 0.5f);
        }
    }

    private void Reset()
    {
        resultImage.sprite = null;
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList( ARENA_BATTLE_RESULT_REWARD_OBJECT_TAG , rewardObjList );
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList( ARENA_BATTLE_RESULT_DROP_OBJECT_TAG , dropObjList );

        foreach ( GameObject _obj in rewardObjList )
        {
            Utility.GetComponent<Image>( _obj , "Image" ).sprite = null;
        }
    }

    private void RefreshUI()
    {
        SetResultImage();
        SetCharInfo();
        SetReward();
        SetDrop();
    }

    #region Prepare

    private void SetCharInfo()
    {
        SetSelfInfo();
        SetEnemyInfo();
    }

    private void SetResultImage()
    {
        string spriteName = battleWin ? WIN_SPRITE_NAME : LOSE_SPRITE_NAME;

        resultImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite( spriteName );
        // SetNativeSize resizes the image to whichever sprite was loaded, since the two sprites
        // may differ in size.
        resultImage.SetNativeSize();

        // The light, and with it the rotation in Update, is shown only on a win.
        lightObj.SetActive( battleWin );
    }

    private void SetSelfInfo()
    {
        // The leader unit id is turned into a string because unit_data is looked up by string key.
        string leader_unit = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.leader_unit.ToString();
        APIClass.Player_Unit.Unit_Data leader_unitData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(leader_unit);

        selfCharScript.SetInfo(leader_unit, leader_unitData.lv, leader_unitData.star_lv, leader_unitData.quality_lv);
        selfPlayerNameText.text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname();
        selfPowerText.text = string.Format( Localization.GetString("025000043") , MonoBehaviourSingleton<DataManager>.Instance.GetPartyPower( MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party));
        selfRankText.text = string.Format(Localization.GetString("033000023"), MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().arena_rank.ToString());
    }
    private void SetEnemyInfo()
    {
        // Enemy details come from what DataManager stored for the last arena opponent, not from
        // the challenge result.
        DataManager.EnemyInfo enemyInfo = MonoBehaviourSingleton<DataManager>.Instance.GetLastAreanEnemy();
        
        enemyCharScript.SetInfo(enemyInfo.char_id, enemyInfo.char_lv, enemyInfo.char_star_lv, enemyInfo.char_quality_lv);
        enemyPlayerNameText.text = MonoBehaviourSingleton<DataManager>.Instance.GetNickName( enemyInfo.nickname );
        enemyPowerText.text = string.Format(Localization.GetString("025000043"), enemyInfo.power);
        enemyRankText.text = string.Format(Localization.GetString("033000023"), enemyInfo.rank);
    }

    private void SetReward()
    {
        // One pooled slot is spawned for each entry of the challenge result's reward_list.
        foreach ( APIClass.Player_Ranking_Realtime_Challengeresult.Reward_List _reward in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().reward_list )
        {
            GameObject rewardItem = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList( ARENA_BATTLE_RESULT_REWARD_OBJECT_TAG , rewardObj , rewardObjList );

            // reward_id is a string; LoadInt(0) turns it into the Currency key used for both the
            // sprite map and the colour map.
            Utility.GetComponent<Image>( rewardItem , "Image" ).sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite( CONST.currencySpriteMapDic[(ENUM.Currency)_reward.reward_id.LoadInt(0)] );
            Utility.GetComponent<Text>( rewardItem , "Text" ).text = _reward.quantity.ToString();
            Color color;
            // Reward ids "1" and "7" take the mapped colour as the top of the text gradient; all
            // others get white on top; the bottom always uses the mapped colour.
            if ( _reward.reward_id == 1.ToString() || _reward.reward_id == 7.ToString() )
                color = CONST.currencyGradientColorMapDic[(ENUM.Currency)_reward.reward_id.LoadInt(0)];
            else
                color = Color.white;

            Utility.GetComponent<TextGradient>( rewardItem , "Text" ).bottomColor = CONST.currencyGradientColorMapDic[ (ENUM.Currency)_reward.reward_id.LoadInt(0) ];
            Utility.GetComponent<TextGradient>( rewardItem , "Text" ).topColor = color;
            rewardItem.SetActive( true );
        }
    }

    private void SetDrop()
    {

    }
    #endregion
}
