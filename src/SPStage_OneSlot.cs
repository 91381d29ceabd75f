/*
 * One stage row in the dungeon list. It shows difficulty, name, battle power, lock state, stars
 * and a boss image or Spine animation, and its button starts a fight or a sweep. SPStage_Main
 * calls SetStageInfo with the stage type and a difficulty key. SetStageInfo resets the slot, reads
 * the dungeon data from DataManager and fills each widget. For unlocked Challenge stages it also
 * puts the dungeon's enemy group into the master stage entry. A tap sweeps a sweepable dungeon,
 * otherwise starts a fight while fights remain; a successful fight start records the stage and
 * loads the Gameplay scene.
 */
using ENUM;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Events;

public class SPStage_OneSlot : MonoBehaviour, IReset
{
    public GameObject lock_obj;
    public GameObject star_obj;
    public GameObject start_btn;
    public RawImage stage_image;

    public SkeletonGraphic spine_Skeleton;

    public Text difficult_text;
    public Text stageName_text;
    public Text stagePower_text;

    /// <summary>
    /// Indexed by the difficulty key minus one, so keys "1" to "6" pick the six entries; a key
    /// outside that range or not an integer throws.
    /// </summary>
    string[] stageDifficult =new string[]{
        "027000016",
        "027000017",
        "027000018",
        "027000012",
        "027000013",
        "027000014"
    };
    /// <summary>
    /// Hex text colours, indexed the same way as stageDifficult.
    /// </summary>
    string[] stageNameColor = new string[]{
        "70f81e",
        "1cc9fb",
        "e82618",
        "ffb21c",
        "fcff1c",
        "8f1ef8",
    };

    ENUM.StageType stageType = ENUM.StageType.Coin;

    string stageID = string.Empty;
    string difficultID = string.Empty;
    /// <summary>
    /// Filled on the first Reset from the star children's starting sprites, so later resets can put
    /// them back after stars were lit.
    /// </summary>
    Sprite[] starDefaultSprites = null;

    #region Virtual function
    /// <summary>
    /// Hides the image, the Spine view and the stars and restores the star sprites, so a reused
    /// pooled slot shows nothing from its last stage.
    /// </summary>
    public void Reset()
    {
        stage_image.texture = null;
        spine_Skeleton.skeletonDataAsset = null;
        spine_Skeleton.gameObject.SetActive(false);
        stage_image.gameObject.SetActive(false);
        star_obj.SetActive(false);
        // The cache is taken only once; SetStageInfo calls Reset before it lights any star, so the
        // first capture sees the unlit sprites.
        if (starDefaultSprites == null)
        {
            starDefaultSprites = new Sprite[star_obj.transform.childCount];
            for (int i = 0; i < starDefaultSprites.Length; i++)
            {
                starDefaultSprites[i] = star_obj.transform.GetChild(i).GetComponent<Image>().sprite;
            }
        }
        for (int i = 0; i < starDefaultSprites.Length; i++)
        {
            star_obj.transform.GetChild(i).GetComponent<Image>().sprite = starDefaultSprites[i];
        }
    }
    #endregion Virtual function

    #region System function
    void Start()
    {
        // Uses = so the click handler replaces any earlier one instead of stacking.
        EventListenerScroll.Get(start_btn).onClick = OnClickFunction;
    }
    #endregion

    #region Main function

    // setdata
    public void SetStageInfo(StageType _type,string index)
    {
        // Reset comes first so stars, image and Spine state from a previous stage are cleared
        // before the new data is applied.
        Reset();
        stageType =  _type;
        difficultID = index;
        stageID = MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(difficultID).stage_id;

        // Stars and the enemy group override apply only to Challenge stages that are not locked.
        if(stageType == StageType.Challenge && MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(index).state != DungeonStateType.lock_state)
        {
            star_obj.SetActive(true);
            // Lights the first got_star children, e.g. got_star 2 lights children 0 and 1;
            // got_star must not exceed the number of star children.
            for (int i = 0; i < MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(index).got_star; i++)
            {
                star_obj.transform.GetChild(i).GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("story_icon_starpoint01");
            }

            ObscuredString enemy_group = MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(index).enemy_group;
            // Overwrites the shared master stage entry, so later reads of this stage's ene_group
            // see only this dungeon's group.
            MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().stage_data.GetData(stageID).ene_group = new ObscuredString[] { enemy_group };
        }

        lock_obj.SetActive(MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(index).state == DungeonStateType.lock_state);
        
        // Key "3" gives index 2, so the text uses "027000018" and the colour "e82618".
        difficult_text.text = Localization.GetString(stageDifficult[int.Parse(index) - 1]);
        difficult_text.color = Utility.HexToColor(stageNameColor[int.Parse(index) - 1]);
        stageName_text.text = MonoBehaviourSingleton<DataManager>.Instance.GetStageName(stageID);
        SetStageSprite();
        // A locked stage shows a message built from the previous difficulty's name (index key
        // minus 2, e.g. key "3" uses stageDifficult[1]); an unlocked one shows a label plus
        // GetStagePower.
        stagePower_text.text = MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(index).state == DungeonStateType.lock_state ? Localization.GetString("027000015",Localization.GetString(stageDifficult[int.Parse(index) - 2])) : Localization.GetString("036000033") + GetStagePower();

        Utility.GetComponent<Text>(start_btn, "Text").text = Localization.GetString("025000003");
        // Sweepable dungeons get the yellow button with key "010000046"; all others get the red
        // button with the same text set just above.
        if (MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(difficultID).state == ENUM.DungeonStateType.can_sweep_state)
        {
            SetButton("common_button_yellow2", "010000046");
        }
        else
        {
            SetButton(CONST.COMMON_BUTTON_RED_TYPE_ONE, "025000003");
        }
    }
    /// <summary>
    /// Same type-to-code mapping as SPStage_Main, used for the sweep and fight requests.
    /// </summary>
    int CheckType()
    {
        if (stageType == StageType.Coin)
        {
            return 1;
        }
        else if (stageType == StageType.Exp)
        {
            return 2;
        }
        else // StageType.challenge
        {
            return 3;
        }
    }
    // Set Button
    private void SetButton(string spriteName, string text)
    {
        Utility.GetComponent<Image>(start_btn, "Btn_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);
        // Resizes the button image to the new sprite's own size.
        Utility.GetComponent<Image>(start_btn, "Btn_Image").SetNativeSize();
        Utility.GetComponent<Text>(start_btn, "Text").text = Localization.GetString(text);
    }

    #region Stage Sprite
    /// <summary>
    /// Non-Challenge stages load the boss image into the RawImage; Challenge stages load a Spine
    /// character and start its idle animation once loading completes.
    /// </summary>
    private void SetStageSprite()
    {
        if (stageType != StageType.Challenge)
        {
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(difficultID).boss_tag_img, stage_image);
            stage_image.gameObject.SetActive(true);
            spine_Skeleton.gameObject.SetActive(false);
        }
        else
        {
            stage_image.gameObject.SetActive(false);
            string spineName = MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(difficultID).boss_tag_img;
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(spineName, spine_Skeleton, false, () => {
                StartCoroutine(WaitUnitSpine());
            });
        }
        // These two lines set the final visibility, so for Challenge the Spine object is active
        // before its asset has finished loading.
        stage_image.gameObject.SetActive(stageType != StageType.Challenge);
        spine_Skeleton.gameObject.SetActive(stageType == StageType.Challenge);
    }
    /// <summary>
    /// Initialize(true) rebuilds the skeleton from the newly assigned data; the wait lasts until
    /// AnimationState exists, because setting the looping idle on track 0 needs it.
    /// </summary>
    IEnumerator WaitUnitSpine()
    {
        spine_Skeleton.Initialize(true);
        yield return new WaitUntil(()=>spine_Skeleton.AnimationState != null);
        spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
        spine_Skeleton.gameObject.SetActive(true);
    }
    #endregion Stage Sprite

    /// <summary>
    /// Challenge uses the battle value of the dungeon's single enemy group; other types sum every
    /// group of the stage, e.g. groups worth 1200 and 800 give "2000".
    /// </summary>
    private string GetStagePower()
    {
        if (stageType == ENUM.StageType.Challenge)
        {
            ObscuredString enemy_group = MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(difficultID).enemy_group;
            return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().enemy_group_data.GetData(enemy_group).battle_value.ToString();
        }
        else
        {
            string enemy_group = string.Empty;
            int totalBattle_value = 0;

            for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().stage_data.GetData(stageID).ene_group.Length; i++)
            {
                enemy_group = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().stage_data.GetData(stageID).ene_group[i];
                totalBattle_value += MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().enemy_group_data.GetData(enemy_group).battle_value;
            }
            return totalBattle_value.ToString();
        }
    }
    #endregion Main function

    #region Button function
    void OnDungeon_Fight_Start(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {
            // Stage ID and type are stored before the scene load; the queued scene action passes
            // stageType as panel data, which SPStage_Main.SetInfo reads as _data[0].
            MonoBehaviourSingleton<DataManager>.Instance.SetStageID(stageID);
            MonoBehaviourSingleton<DataManager>.Instance.SetLastEnteredStageInfo(stageID, stageType);
            MonoBehaviourSingleton<GameManager>.Instance.SetSceneAction(() => {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Main, stageType);
            }, ENUM.GamePanelType.SPStage);
            MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("Gameplay");
        }
        else
        {
            //API Error
        }
    }
    void OnDungeon_Sweep(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {
            // The result popup gets the type code and the difficulty key for this sweep.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SPStageSweepResult, CheckType(), difficultID);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SPStageSweepResult);
        }
        else
        {
            //API Error
        }
    }
    void OnClickFunction(GameObject btn)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        // The sweep check comes first and does not look at the fight count; a fight starts only
        // while today_last_fight_count is above 0, otherwise the tap only plays the sound.
        if (MonoBehaviourSingleton<DataManager>.Instance.GetDungeonData(difficultID).state == ENUM.DungeonStateType.can_sweep_state)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Dungeon_Sweep(CheckType(), int.Parse(difficultID), OnDungeon_Sweep);
        }
        else if(MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().today_last_fight_count > 0)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Dungeon_Fight_Start(CheckType(), int.Parse(difficultID), OnDungeon_Fight_Start);
        }
    }
    #endregion Button function
}
