/*
 * Plays the popup animation for an equipment star increase. SetInfo copies the given EquipInfo,
 * stores its star level in fakeStarCount, zeroes the copy's star level before handing it to
 * equip_control, and fills the name and stat texts using fakeStarCount. In spawns fakeStarCount
 * pooled stars, leaving the last one transparent, then runs a DOTween sequence. In that sequence
 * the light effects loop, a temporary star is moved over the last star, fades in and spins, and
 * the side boards slide in. At closeDelayTime, CloseLight reveals the real star. A click on the
 * mask closes the popup only after the sequence finishes, and Out returns the stars to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using ElneRo;
using UnityEngine.UI;

using DG.Tweening;
using System;

public class Popup_EquipStarUp : GamePanel {

    #region member
    public GameObject starOneSlot_obj;
    public GameObject center_obj;
    public GameObject tempCenter_obj;
    public GameObject leftBoard_obj;
    public GameObject rightBoard_obj;
    public GameObject tabTip_obj;
    public Image mask_image;
    public Image bg_image;
    public Image lightEffect1_image;
    public Image lightEffect2_image;
    public Image tempStar_image;
    public Text StarUpTip_text;
    public Text StateUpTip_text;
    public Text name_text;
    public Text state_text;
    public ParticleSystem starUp_particle;
    public EquipControl equip_control;
    CLASS.EquipInfo equip_info;
    public float lightEffectRotSpeed;
    public float lightEffectScaleSpeed;
    public float lightEffect2RotSpeed;
    public float lightEffect2ScaleSpeed;
    public float tempStarAlphaSpeed;
    public float tempStarRotSpeed;
    public float tempstarScaleSpeed;
    public float subLightEffect1ScaleSpeed;
    public Vector3 subLightEffect1Scale;
    public float closeDelayTime;
    public float shakeSpeed;
    public float bgScaleSpeed;

    /// <summary>
    /// Pool tag that groups the star objects spawned by CreateStar.
    /// </summary>
    readonly string STAR_ITEM_TAG = "STAR_ITEM_TAG";

    /// <summary>
    /// Stars for the current showing; the element at fakeStarCount - 1 is the one the animation
    /// targets in the sequence and in CloseLight.
    /// </summary>
    List<GameObject> starList = new List<GameObject>();

    /// <summary>
    /// After SetInfo this holds the star_level that was passed in; it sets both how many stars are
    /// spawned and the star count used for the name and stat lookups.
    /// </summary>
    public int fakeStarCount = 4;
    private string unitID = string.Empty;
    /// <summary>
    /// Kept so a replay can kill these endless loops before starting new ones.
    /// </summary>
    private Sequence lightEffectLoopTween;
    private Sequence lightEffect2LoopTween;
    #endregion


    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        // Despawns the stars before closing so the next showing spawns a fresh set.
        PoolManager.Instance.DespawnList( STAR_ITEM_TAG , starList );

        base.Out( action );
    }

    void Start()
    {
        // Mask clicks are ignored by OnClickFunction until isShowEnd is set at the end of the
        // sequence.
        EventListener.Get(mask_image.gameObject).onClick += OnClickFunction;

        Utility.GetComponent<Text>(tabTip_obj, "Text").text = Localization.GetString("009000028");

        StarUpTip_text.text = Localization.GetString("016000066");
        StateUpTip_text.text = Localization.GetString("016000067");
    }


    public override void In() {
        // The animation is built before base.In runs.
        StarUpAnimation();

        base.In();
    }


    public override void SetInfo( params object[] _data )
    {
        unitID = Utility.LoadString(_data[0], string.Empty);
        var exist_equip_info = (CLASS.EquipInfo)_data[1];
        // Builds a new EquipInfo from the fields so that zeroing star_level below leaves the
        // caller's instance unchanged.
        equip_info = new CLASS.EquipInfo (exist_equip_info.charID, exist_equip_info.type, exist_equip_info.name, exist_equip_info.level, exist_equip_info.quality_level, exist_equip_info.star_level, exist_equip_info.exp, exist_equip_info.pic_name);

        fakeStarCount = equip_info.star_level;
        // The equipment is shown with zero stars; CreateStar draws the stars separately.
        equip_info.star_level = 0;

        equip_control.SetEquip( equip_info );

        SetState();
        SetName();
    }


    void StarUpAnimation()
    {
        // Locals captured by the tween getters and setters; both board fades share boardAlpha and
        // drive it to 1 over the same 0.25 s.
        float tempStarAlpha = 0f;
        float boardAlpha = 0f;

        CreateStar();


        // Without killing the old loops, a second In would stack another endless rotation on the
        // same transforms.
        if ( lightEffectLoopTween != null ) lightEffectLoopTween.Kill ();
        if ( lightEffect2LoopTween != null ) lightEffect2LoopTween.Kill ();

        var finalLightEffectTween = DOTween.Sequence ();
        // Two steps rotate to 180 then 360 degrees while scaling to 1.6 then 1.8, repeated
        // forever.
        finalLightEffectTween.Append ( lightEffect1_image.transform.DORotate ( new Vector3 ( 0f , 0f , 180f ) , lightEffectRotSpeed , RotateMode.FastBeyond360 ).SetEase ( Ease.Linear ) ).Join ( lightEffect1_image.transform.DOScale ( new Vector3 ( 1.6f , 1.6f , 1f ) , lightEffectScaleSpeed ) );
        finalLightEffectTween.Append ( lightEffect1_image.transform.DORotate ( new Vector3 ( 0f , 0f , 360f ) , lightEffectRotSpeed , RotateMode.FastBeyond360 ).SetEase ( Ease.Linear ) ).Join ( lightEffect1_image.transform.DOScale ( new Vector3 ( 1.8f , 1.8f , 1f ) , lightEffectScaleSpeed ) );
        // -1 loops forever; these two light sequences are killed only when the animation replays,
        // and are otherwise hidden or reparented in CloseLight.
        finalLightEffectTween.SetLoops ( -1 );
        lightEffectLoopTween = finalLightEffectTween;

        var finalLight2EffectTween = DOTween.Sequence();
        finalLight2EffectTween.Append( lightEffect2_image.transform.DORotate( new Vector3( 0f, 0f, 720f ), lightEffect2RotSpeed, RotateMode.FastBeyond360 ).SetEase( Ease.Linear ) );
        finalLight2EffectTween.SetLoops( -1 );
        lightEffect2LoopTween = finalLight2EffectTween;

        var tempStarTween = DOTween.Sequence ();
        // AnimationInit runs at the start of the sequence, so each play resets positions, colours,
        // the tip and isShowEnd.
        tempStarTween.PrependCallback ( delegate{
            AnimationInit ();
        } ).Append( mask_image.DOColor( new Color( 0f, 0f, 0f, 0.5f ), 0.5f ) ).Append( lightEffect2_image.transform.DOScale( new Vector3( 3f, 3f, 0f ), lightEffect2ScaleSpeed ) ).AppendInterval( 0.5f ).AppendCallback ( delegate {
            AudioManager.Instance.PlayEffect ( "bat_ph_sw09" );
            // Parenting to the last star, zeroing the local position, then reparenting with world
            // position kept moves the temp star onto that star while leaving it under
            // tempCenter_obj. This needs fakeStarCount of at least 1, or the index is -1 and the
            // list access throws.
            tempStar_image.transform.SetParent ( starList[ fakeStarCount - 1].transform );
            tempStar_image.transform.localPosition = Vector3.zero;
            tempStar_image.transform.SetParent ( tempCenter_obj.transform );
        } ).Append ( DOTween.To ( () => {
            return tempStarAlpha;
        } , x => tempStarAlpha = x , 1f , tempStarAlphaSpeed ) .OnUpdate ( delegate{
            Utility.SetAlpha ( tempStar_image.transform , tempStarAlpha );
        } ) ).Append( tempStar_image.transform.DORotate( new Vector3( 0f, 0f, 360f ), tempStarRotSpeed, RotateMode.FastBeyond360 ).SetEase( Ease.Linear ) ).Join( tempStar_image.transform.DOScale( new Vector3( 0.85f, 0.85f, 0f), tempstarScaleSpeed ) ).AppendCallback ( delegate{
            AudioManager.Instance.PlayEffect ( "sys_sh_stu01" );
        } ).Append ( leftBoard_obj.GetComponent<RectTransform>().DOLocalMoveX ( 421 , 0.25f , false ).SetEase ( Ease.OutBack ) ).Join ( rightBoard_obj.GetComponent<RectTransform>().DOLocalMoveX ( -959 , 0.25f , false ).SetEase ( Ease.OutBack ) ).Join ( DOTween.To ( () => {
            return boardAlpha;
        } , x => boardAlpha = x , 1f , 0.25f ) .OnUpdate ( delegate{
            Utility.SetAlpha ( leftBoard_obj.transform , boardAlpha );
        } ) ).Join ( DOTween.To ( () => {
            return boardAlpha;
        } , x => boardAlpha = x , 1f , 0.25f ) .OnUpdate ( delegate{
            Utility.SetAlpha ( rightBoard_obj.transform , boardAlpha );
        } ) ).InsertCallback ( closeDelayTime , delegate {
            CloseLight ();
        } ).AppendCallback ( delegate {
            // The tip appears and mask clicks are accepted only from this point.
            tabTip_obj.SetActive ( true );
            isShowEnd = true;
        } );


    }


    void CreateStar()
    {
        // Spawns fakeStarCount stars; a count of 0 spawns none.
        for (int i = 0; i < fakeStarCount; i++)
        {
            var newObj = PoolManager.Instance.SpawnInList( STAR_ITEM_TAG , starOneSlot_obj , starList );

            newObj.SetActive( true );

            if ( i == fakeStarCount - 1 ) {
                // The last star starts transparent so the temporary star can stand in for it until
                // CloseLight sets its alpha back to 1.
                Utility.GetComponent<Image>( newObj , "Star_Image" ).color = new Color (1f, 1f, 1f, 0f);
            }
        }
        
    }
        

    void SetName()
    {
        // Rarity colour is a hex string from the quality display data, converted in SetName.
        var tRarity = GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData( equip_info.quality_level.ToString( ) ).color;
        // The master entry is chosen by a name built from unitID, the equipment type and
        // fakeStarCount, not the zeroed star_level.
        var evoMaster = GameAPI.Instance.GetMaster_Data().equip_data.GetData( DataManager.Instance.GetEquipName (unitID , equip_info.type , fakeStarCount ) );

        name_text.text = Localization.GetString( evoMaster.name );
        name_text.color = Utility.HexToColor( tRarity );
    }


    void SetState()
    {
        // Rich-text line: stat type label, then the value in green.
        var stateString = "{0} + <color=#8CFA7EFF>{1}</color>";
        var nameString = equip_info.name;

        // Types below 4 get their value from StatValue and the rest from MSStatValue; both use
        // fakeStarCount as the star count.
        if ((int) equip_info.type < 4) {
            state_text.text = string.Format( stateString , DataManager.Instance.GetValueTypeString( GameAPI.Instance.GetMaster_Data().equip_data.GetData( nameString ).value_type ) , DataManager.Instance.GetValueString( GameAPI.Instance.GetMaster_Data().equip_data.GetData( nameString ).value_type , EquipStatManager.Instance.StatValue( nameString , equip_info.level , fakeStarCount ,equip_info.quality_level, ENUM.StatType.none ) ) );
        } else {
            state_text.text = string.Format( stateString , DataManager.Instance.GetValueTypeString( GameAPI.Instance.GetMaster_Data().equip_data.GetData( nameString ).value_type ) , DataManager.Instance.GetValueString( GameAPI.Instance.GetMaster_Data().equip_data.GetData( nameString ).value_type , EquipStatManager.Instance.MSStatValue( nameString , equip_info.level , fakeStarCount, equip_info.quality_level, ENUM.StatType.none ) ) );
        }
    }


    void CloseLight()
    {
        // Restores the real last star to full alpha and hides the temporary one.
        Utility.GetComponent<Image>( starList[ fakeStarCount - 1 ] , "Star_Image" ).color = new Color (1f, 1f, 1f, 1f);
        tempStar_image.gameObject.SetActive ( false );

        lightEffect1_image.gameObject.SetActive ( false );

        // The looping light moves under the last star's "Light" child and grows from zero to
        // subLightEffect1Scale, so its rotation continues around that star.
        lightEffect2_image.transform.SetParent( Utility.GetGameObject( starList[ fakeStarCount - 1 ] , "Light" ).transform );
        lightEffect2_image.transform.localScale = Vector3.zero;
        lightEffect2_image.transform.localPosition = Vector3.zero;

        lightEffect2_image.transform.DOScale( subLightEffect1Scale , subLightEffect1ScaleSpeed );
        starUp_particle.Play ( );
        // Shakes the center with strength 10 for shakeSpeed seconds.
        center_obj.transform.DOShakePosition ( shakeSpeed , 10f );

        // The background grows from the zero size set in AnimationInit to a height of 221.
        bg_image.GetComponent<RectTransform>().DOSizeDelta ( new Vector2 ( 0 , 221 ) , bgScaleSpeed ).SetEase ( Ease.OutBack );
    }


    void AnimationInit()
    {
        // The mask starts white; the sequence's first step tweens it to half-transparent black
        // over 0.5 s.
        mask_image.color = Color.white;

        leftBoard_obj.transform.localPosition = new Vector3 ( -1000f , -12.5f , 0f );
        rightBoard_obj.transform.localPosition = Vector3.zero;
        bg_image.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        lightEffect1_image.gameObject.SetActive ( true );
        lightEffect2_image.transform.localScale = Vector3.zero;
        lightEffect2_image.transform.SetParent ( center_obj.transform );
        // Sibling index 3 restores its place under center_obj after CloseLight moved it under a
        // star.
        lightEffect2_image.transform.SetSiblingIndex ( 3 );
        lightEffect2_image.transform.localPosition = new Vector3 ( 0.5f , 4f , 0f );

        tempStar_image.transform.SetParent ( tempCenter_obj.transform );
        tempStar_image.transform.localPosition = Vector3.zero;
        tempStar_image.color = new Color (1f, 1f, 1f, 0f);
        tempStar_image.transform.localScale = new Vector3 ( 4f , 4f , 1f );
        tempStar_image.gameObject.SetActive ( true );


        tabTip_obj.SetActive ( false );

        // Blocks the closing click until the sequence finishes again.
        isShowEnd = false;
    }


    //===================================================================================================================================================
    #region EventHandler

    bool isShowEnd = false;
    /// <summary>
    /// Clicks before isShowEnd do nothing. A valid click tells the equip panel's upgrade view the
    /// show is done before the popup closes.
    /// </summary>
    void OnClickFunction(GameObject btn)
    {
        if (btn == mask_image.gameObject && isShowEnd ) {
            AudioManager.Instance.PlayEffect ( "sys_ui_con01" );
            PanelManager.Instance.GetPanelScript<Equip_Main>( ENUM.GamePanelType.Equip , ENUM.PanelType.Main ).equipUpgrade.DoneForStarUpShow ( );
            PanelManager.Instance.ClosePopPanel ( ENUM.PopPanelType.EquipStarUp );
        }
    }
    #endregion
}
