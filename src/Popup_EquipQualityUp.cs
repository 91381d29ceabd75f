/*
 * Plays a quality-up reveal for one piece of equipment. SetInfo copies the given EquipInfo with
 * its quality one lower, then draws that equipment and computes its name and stat text. In resets
 * every animated element before base.In runs, and OnIn shows the side boards and starts a DOTween
 * sequence. The sequence has three hammer strikes, then raises the copy's quality back and redraws
 * it, then grows the background and slides in the boards. Tapping the mask while the sequence
 * plays skips to its end, and tapping after isShowEnd is set tells the Equip main panel's
 * equipUpgrade and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using ENUM;
using APIClass;
using ElneRo;

public class Popup_EquipQualityUp : GamePanel
{
    public GameObject center_obj;
    public GameObject leftBoard_obj;
    public GameObject rightBoard_obj;
    public GameObject tabTip_obj;
    public Image mask_image;
    public Image bg_image;
    public Text qualityUpTip_text;
    public Text name_text;
    public Text state_text;
    public ParticleSystem hammerPunch_Particle;
    public ParticleSystem equipexpo_Paritcle;
    public Image hammer_Image;
    public Image itemMask_Image;
    public EquipControl equip_control;
    private CLASS.EquipInfo equip_info;

    private readonly string STAR_ITEM_TAG = "STAR_ITEM_TAG";

    private string unitID = string.Empty;
    /// <summary>
    /// Becomes true only from the sequence's last callback or the skip branch, and until then a tap
    /// cannot close the popup.
    /// </summary>
    private bool isShowEnd = false;

    public Text limitBreak_Tip_Text;

    /// <summary>
    /// ResetAll puts the hammer here; the sequence moves it to hammerFinalPosi and rocks it around
    /// that point.
    /// </summary>
    Vector3 hammerOriPosi = new Vector3(600, -250, 0);
    Vector3 hammerFinalPosi = new Vector3(280, -240, 0);

    public DG.Tweening.Sequence m_Sequence;

    private void OnDisable()
    {
    }

    // Use this for initialization
    private void Start()
    {
        EventListener.Get(mask_image.gameObject).onClick += OnClickFunction;
        Utility.GetComponent<Text>(tabTip_obj, "Text").text = ElneRo.Localization.GetString("009000028");
        limitBreak_Tip_Text.text = ElneRo.Localization.GetString("036000151");
        qualityUpTip_text.text = ElneRo.Localization.GetString("016000067");
    }

    public override void In()
    {
        ResetAll();

        base.In();
    }

    protected override void OnIn()
    {
        rightBoard_obj.SetActive(true);
        leftBoard_obj.SetActive(true);
        QualityUpAnimation();
    }

    public override void SetInfo(params object[] _data)
    {   
        unitID = Utility.LoadString(_data[0]);
        CLASS.EquipInfo info = (CLASS.EquipInfo)_data[1];
        // A new object, so the change here and the later increment touch only this copy. For
        // example, a passed quality_level of 5 is shown as 4 until the sequence's reveal callback
        // raises it to 5.
        equip_info = new CLASS.EquipInfo(info.charID, info.type, info.name, info.level, info.quality_level - 1, info.star_level, info.exp, info.pic_name);
        equip_control.SetEquip(equip_info);
        // Name colour and stat text are computed once here from the lowered quality; the sequence
        // does not recompute them.
        SetState();
        SetName();
    }   

    private void QualityUpAnimation()
    {

        // Timeline: the mask darkens (0.25s), then the hammer fades in and swings into place
        // (0.5s), winds up (0.25s) and strikes (0.4s, the longer of the joined tweens). Each
        // strike fires a sound and a particle, then pulses the item's scale to 1.5 and back to
        // 1.3.
        m_Sequence = DOTween.Sequence();     
        m_Sequence.Append(mask_image.DOColor(new Color(0, 0, 0, 0.5f), 0.25f)) //0.25
                  .Append(hammer_Image.DOColor(new Color(1, 1, 1, 1), 0.5f))
                  .Join(hammer_Image.transform.DOLocalMove(hammerFinalPosi, 0.5f).SetEase(Ease.OutExpo))
                  .Join(hammer_Image.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.5f).SetEase(Ease.OutExpo))
                  .Join(hammer_Image.transform.DORotate(new Vector3(0, 0, -100), 0.5f).SetEase(Ease.Linear))
                  .Append(hammer_Image.transform.DORotate(new Vector3(0, 0, -140), 0.25f).SetEase(Ease.Linear)) //0.75
                  .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x + 20, hammerFinalPosi.y + 20, hammerFinalPosi.z), 0.25f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOScale(new Vector3(1.5f * 1.2f, 1.5f * 1.2f, 1f), 0.25f).SetEase(Ease.Linear))
                  .Append(hammer_Image.transform.DORotate(new Vector3(0, 0, -60), 0.3f).SetEase(Ease.InExpo))
                  .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.4f).SetEase(Ease.Linear))
                  .AppendCallback(() =>
                  {
                      MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_qu");
                      hammerPunch_Particle.Play();
                  })
                  .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.05f).SetEase(Ease.Linear))
                  .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.1f).SetEase(Ease.Linear))
                  .Append(itemMask_Image.DOColor(new Color(1, 1, 1, 0.25f), 0.15f))
                  .Append(hammer_Image.transform.DORotate(new Vector3(0, 0, -120), 0.25f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.25f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOScale(new Vector3(1.5f * 1.2f, 1.5f * 1.2f, 1f), 0.25f).SetEase(Ease.Linear))
                  .Append(hammer_Image.transform.DORotate(new Vector3(0, 0, -60), 0.3f).SetEase(Ease.InExpo))
                  .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.4f).SetEase(Ease.Linear))
                  .AppendCallback(() =>
                  {
                      MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_qu");
                      hammerPunch_Particle.Play();
                  })
                  .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.05f).SetEase(Ease.Linear))
                  .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.1f).SetEase(Ease.Linear))
                  .Append(itemMask_Image.DOColor(new Color(1, 1, 1, 0.65f), 0.15f))
                  .Append(hammer_Image.transform.DORotate(new Vector3(0, 0, -120), 0.25f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.25f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOScale(new Vector3(1.5f * 1.2f, 1.5f * 1.2f, 1f), 0.25f).SetEase(Ease.Linear))
                  .Append(hammer_Image.transform.DORotate(new Vector3(0, 0, -60), 0.3f).SetEase(Ease.InExpo))
                  .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.4f).SetEase(Ease.Linear))
                  .AppendCallback(() =>
                  {
                      MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_qu");
                      hammerPunch_Particle.Play();
                  })
                  .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), 0.05f).SetEase(Ease.Linear))
                  .Append(equip_control.gameObject.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.1f).SetEase(Ease.Linear))
                  .Append(hammer_Image.transform.DORotate(new Vector3(0, 0, -100), 0.4f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOLocalMove(new Vector3(hammerFinalPosi.x, hammerFinalPosi.y, hammerFinalPosi.z), 0.4f).SetEase(Ease.Linear))
                  .Join(hammer_Image.transform.DOScale(new Vector3(1.5f * 1.2f, 1.5f * 1.2f, 1f), 0.4f).SetEase(Ease.Linear))
                  .Append(itemMask_Image.DOColor(new Color(1, 1, 1, 1f), 1f))
                  .Join(hammer_Image.DOColor(new Color(1, 1, 1, 0), 1f))
                  .AppendCallback(()=> 
                  {
                      // Restores the quality lowered in SetInfo. Clearing the mask right after the
                      // redraw makes the flash vanish on the upgraded look.
                      equip_info.quality_level += 1;
                      equip_control.SetEquip(equip_info);
                      itemMask_Image.color = new Color(1, 1, 1, 0);                      
                      MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_un01");
                      equipexpo_Paritcle.Play();
                  })
                  .Append(bg_image.rectTransform.DOSizeDelta(new Vector2(0, 220), 0.3f, true).SetEase(Ease.OutExpo))
            .Append(rightBoard_obj.transform.DOLocalMove(new Vector3(600, -100, 0), 0.25f, true).SetEase(Ease.OutExpo))
            .Append(leftBoard_obj.transform.DOLocalMove(new Vector3(-600, 0, 0), 0.25f, true).SetEase(Ease.OutExpo))
                  .AppendCallback(() =>
                  {
                      isShowEnd = true;
                      tabTip_obj.SetActive(true);
                  });
    }

    private void SetName()
    {
        // Quality display data is keyed by the quality level as a string, for example quality 4
        // reads key "4".
        string colorString = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData((equip_info.quality_level).ToString()).color;
        // The master record key comes from GetEquipName using unitID, type and star_level, and its
        // name field is a localization key.
        Master_Data.Equip_Data master_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(MonoBehaviourSingleton<DataManager>.Instance.GetEquipName(unitID, equip_info.type, equip_info.star_level));
        name_text.text = ElneRo.Localization.GetString((string)master_data.name);
        name_text.color = Utility.HexToColor(colorString);
    }

    private void SetState()
    {
        // Gives "<value type> + <value>", with the value wrapped in green rich-text colour.
        string value_string = "{0} + <color=#8CFA7EFF>{1}</color>";
        string equip_id = equip_info.name;
        // Types below 4 read StatValue as an int; all other types read MSStatValue as a float,
        // both with StatType.none.
        if ((int)equip_info.type < 4)
        {
            state_text.text = string.Format(value_string,
                MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(equip_id).value_type),
                (MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(equip_id).value_type,
                Utility.LoadInt(MonoBehaviourSingleton<EquipStatManager>.Instance.StatValue(equip_id, equip_info.level, equip_info.star_level,
                                                                                            equip_info.quality_level, ENUM.StatType.none), 0))));
        }
        else
        {
            state_text.text = string.Format(value_string,
                MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(equip_id).value_type),
                (MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(equip_id).value_type,
                Utility.LoadFloat(MonoBehaviourSingleton<EquipStatManager>.Instance.MSStatValue(equip_id, equip_info.level, equip_info.star_level,
                                                                                            equip_info.quality_level, ENUM.StatType.none), 0))));
        }
    }

    /// <summary>
    /// The two checks are separate ifs. isShowEnd is tested before the skip branch sets it, so one
    /// tap either skips or closes and never does both. Once skipped, the next tap closes.
    /// </summary>
    private void OnClickFunction(GameObject btn)
    {
        if (btn == mask_image.gameObject && isShowEnd == true)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con01");
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).equipUpgrade.DoneForQualityUpShow();
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.EquipQualityUp);
        }
        if (m_Sequence.IsPlaying())
        {
            // Passing true makes DOTween fire the appended callbacks, so the quality increment,
            // redraw and particles still happen. The lines below then set the same end state the
            // last callback sets.
            m_Sequence.Complete(true);
            isShowEnd = true;
            itemMask_Image.color = new Color(1, 1, 1, 0);
            tabTip_obj.SetActive(true);
        }

    }

    /// <summary>
    /// The sequence tweens to fixed values, so every element must start from the same pose on each
    /// show. That pose is: hammer at hammerOriPosi with scale 1, angle -170 and no alpha; no
    /// background height; boards off-screen at ±2000 and inactive; tip hidden.
    /// </summary>
    private void ResetAll()
    {
        isShowEnd = false;
        itemMask_Image.color = new Color(1, 1, 1, 0);
        hammer_Image.transform.localPosition = hammerOriPosi;
        hammer_Image.transform.localScale = new Vector3(1, 1, 1);
        hammer_Image.transform.eulerAngles = new Vector3(0, 0, -170);
        hammer_Image.color = new Color(1, 1, 1, 0);
        bg_image.rectTransform.sizeDelta = new Vector2(bg_image.rectTransform.sizeDelta.x, 0);
        leftBoard_obj.transform.localPosition = new Vector3(-2000, 0, 0);
        rightBoard_obj.transform.localPosition = new Vector3(2000, 0, 0);
        tabTip_obj.SetActive(false);
        rightBoard_obj.SetActive(false);
        leftBoard_obj.SetActive(false);
    }
}
