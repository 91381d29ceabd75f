/*
 * A menu panel of ten buttons that forwards each press to a callback set by other code. Start
 * binds every button object to the same OnClick, which finds the pressed object by comparing it
 * against the fields in turn and invokes the matching callback only if one is assigned. Nine
 * callbacks take no argument, while cancel passes this panel's GameObject. After any press the
 * panel hides itself, and SetInfo merely shows it again.
 */
using ElneRo;
using UnityEngine;


/// <summary>
/// 模擬強化功能腳本
/// </summary>
public class EditorTest_Detail : MonoBehaviour
{
    #region Public VARIABLES

    public delegate void DetailDelegate(GameObject obj);
    /// <summary>
    /// Nine of the ten callbacks use this argument-free type; only onCancel uses DetailDelegate,
    /// which receives the panel's GameObject.
    /// </summary>
    public delegate void EmptyDelegate();

    /// <summary>
    /// Each of these objects is passed to EventListener.Get in Start, which wires all ten to the
    /// single OnClick handler.
    /// </summary>
    public GameObject character_Obj, equip_Obj, skill_Obj, stat_Obj, relationship_Obj, fate_Obj, soulWeapon_Obj, soul_Obj, practice_Obj, cancel_Obj;

    /// <summary>
    /// 當按下角色 時
    /// </summary>
    public EmptyDelegate onCharacter;
    /// <summary>
    /// 當按下裝備 時
    /// </summary>
    public EmptyDelegate onEquip;
    /// <summary>
    /// 當按下技能 時
    /// </summary>
    public EmptyDelegate onSkill;
    /// <summary>
    /// 當按下素質 時
    /// </summary>
    public EmptyDelegate onStat;
    /// <summary>
    /// 當按下羈絆 時
    /// </summary>
    public EmptyDelegate onRelationship;
    /// <summary>
    /// 當按下命格 時
    /// </summary>
    public EmptyDelegate onFate;
    /// <summary>
    /// 當按下附魂 時
    /// </summary>
    public EmptyDelegate onSoulWeapon;
    /// <summary>
    /// 當按下魂甲 時
    /// </summary>
    public EmptyDelegate onSoul;
    /// <summary>
    /// 當按下台詞 時
    /// </summary>
    public EmptyDelegate onPractice;
    /// <summary>
    /// 當按下 離開
    /// </summary>
    public DetailDelegate onCancel;
    #endregion

    #region Public METHODS

    /// <summary>
    /// Only activates the object; no state is reset, since the panel holds none beyond its
    /// callbacks.
    /// </summary>
    public void SetInfo()
    {
        gameObject.SetActive(true);
    }
    #endregion

    #region Private METHODS

    private void Start()
    {
        EventListener.Get(character_Obj).onClick = OnClick;
        EventListener.Get(equip_Obj).onClick = OnClick;
        EventListener.Get(skill_Obj).onClick = OnClick;
        EventListener.Get(stat_Obj).onClick = OnClick;
        EventListener.Get(relationship_Obj).onClick = OnClick;
        EventListener.Get(fate_Obj).onClick = OnClick;
        EventListener.Get(soulWeapon_Obj).onClick = OnClick;
        EventListener.Get(soul_Obj).onClick = OnClick;
        EventListener.Get(practice_Obj).onClick = OnClick;
        EventListener.Get(cancel_Obj).onClick = OnClick;
    }

    /// <summary>
    /// Branches are tested in order, so if two fields referenced the same object only the earlier
    /// branch fires; cancel is checked before relationship, fate, soul weapon, soul and practice.
    /// </summary>
    private void OnClick(GameObject obj)
    {
        if (obj == character_Obj)
        {
            if (onCharacter != null)
            {
                onCharacter();
            }
        }
        else if (obj == equip_Obj)
        {
            if (onEquip != null)
            {
                onEquip();
            }
        }
        else if (obj == skill_Obj)
        {
            if (onSkill != null)
            {
                onSkill();
            }
        }
        else if (obj == stat_Obj)
        {
            if (onStat != null)
            {
                onStat();
            }
        }
        else if (obj == cancel_Obj)
        {
            if (onCancel != null)
            {
                onCancel(gameObject);
            }
        }
        else if (obj == relationship_Obj)
        {
            if (onRelationship != null)
            {
                onRelationship();
            }
        }
        else if (obj == fate_Obj)
        {
            if (onFate != null)
            {
                onFate();
            }
        }
        else if (obj == soulWeapon_Obj)
        {
            if (onSoulWeapon != null)
            {
                onSoulWeapon();
            }
        }
        else if (obj == soul_Obj)
        {
            if (onSoul != null)
            {
                onSoul();
            }
        }
        else if (obj == practice_Obj)
        {
            if (onPractice != null)
            {
                onPractice();
            }
        }

        // Hiding happens even when the matching callback is unset, so a press on an unhandled
        // button still closes the panel.
        gameObject.SetActive(false);
    }
    #endregion
}
