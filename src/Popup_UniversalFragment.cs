/*
 * Converts universal fragments one-for-one into the current character's own fragments in the
 * forging screen. In() first finds the Forging_Main panel, then reads the character's fragment
 * item key, the fragment cost of the next star level and both owned amounts. SetInfo then draws
 * the icons, counts, button label and progress bar. ChangePiece changes the local player item
 * counts at once, redraws, and then sends the conversion request to the server keyed by character
 * id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using static APIClass.Master_Data;
using ElneRo;
using ENUM;

public class Popup_UniversalFragment : GamePanel {
    /// <summary>
    /// Looked up lazily on the first In() and reused after that. The close click calls it too, so
    /// In() must have run at least once before then.
    /// </summary>
    private Forging_Main main;

    public Animation pop_animation;
    public Image universalFragment_image;
    public Image charFragment_image;
    public Image amountBar_image;
    public Text amount_text;
    public Text universalFragment_text;
    public Text charFragment_text;
    public Text universalBtn_text;

    public GameObject close_btn;
    public GameObject change1_btn;
    public GameObject change10_btn;

    private int frag_cost;
    private int charFragment_amount;
    private int universalFragment_amount;
    private string charFragment_name;
    /// <summary>
    /// Item key of the universal fragment. It is also used to build its sprite name,
    /// "img_universal".
    /// </summary>
    private readonly string universalFragment_name = "universal";

    void Start() {
        EventListener.Get(close_btn).onClick += OnClickFunction;
        EventListener.Get(change1_btn).onClick += OnClickFunction;
        EventListener.Get(change10_btn).onClick += OnClickFunction;
    }

    public override void In() {
        if (main == null) {
            main = PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main);
        }
        charFragment_name = main.masterData.character_data.GetData(main.char_id.ToString()).frag;
        // The cost is read from the rarity row for the next star level. For example, star_lv 2
        // reads row "3".
        frag_cost = main.masterData.char_rarity_data.GetData((GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).star_lv + 1).ToString()).frag_cost;
        charFragment_amount = DataManager.Instance.GetPlayerItem(charFragment_name);
        universalFragment_amount = DataManager.Instance.GetPlayerItem(universalFragment_name);

        SetInfo();
        base.In();
    }

    private void SetInfo() {
        universalFragment_image.sprite = SpriteManager.Instance.LoadSprite("img_" + universalFragment_name);
        charFragment_image.sprite = SpriteManager.Instance.LoadSprite("img_" + charFragment_name);
        amount_text.text = charFragment_amount + "/" + frag_cost;
        // Button label count is capped at 10. With 7 owned it shows 7, with 25 owned it shows 10,
        // matching what change10_btn converts.
        int temp = universalFragment_amount < 10 ? universalFragment_amount : 10;
        universalBtn_text.text = string.Format("轉化{0}次", temp);
        universalFragment_text.text = string.Format("{0:00}", universalFragment_amount);
        charFragment_text.text = string.Format("{0:00}", charFragment_amount);
        // Progress ratio toward the next star. For example, 15 owned of a cost of 30 fills to 0.5,
        // and zero owned yields 0 without dividing.
        amountBar_image.fillAmount = charFragment_amount != 0 ? (float)charFragment_amount / frag_cost : 0;
    }

    private void ChangePiece(int count) {
        // Only an empty balance is rejected. The 10-conversion button already caps count at the
        // balance, so the subtraction below cannot go negative from that button.
        if (universalFragment_amount <= 0)
            PanelManager.Instance.ShowToastMessage(Localization.GetString("030000036")
                , 1f);
        else {
            // Local counts change before the server call, and the displayed amounts are read back
            // from them.
            GameAPI.Instance.GetPlayer_Item()
                .item_data[universalFragment_name] -= count;
            GameAPI.Instance.GetPlayer_Item()
                .item_data[charFragment_name] += count;
            universalFragment_amount = GameAPI.Instance.GetPlayer_Item()
                .item_data[universalFragment_name];
            charFragment_amount = GameAPI.Instance.GetPlayer_Item()
                .item_data[charFragment_name];
            SetInfo();

            Dictionary<string, int> infoDict = new Dictionary<string, int>();
            // Request maps the character id to the number of fragments converted.
            infoDict.Add(main.char_id.ToString(), count);
            GameAPI.Instance.Player_Universal_Fragment(infoDict, OnPlayerUniversalFragment, true, null);
        }
    }

    void OnClickFunction(GameObject btn) {
        // Re-enables the popup animation on any button click.
        if (!pop_animation.enabled) pop_animation.enabled = true;
        if (btn == change1_btn) {
            ChangePiece(1);
        } else if (btn == change10_btn) {
            int temp = universalFragment_amount < 10 ? universalFragment_amount : 10;
            ChangePiece(temp);
        } else {
            // Closing asks Forging_Main to refresh its awakening data, so newly gained character
            // fragments show there.
            main.UpdateAwakeData();
            GamePanelManager.Instance.ClosePopup(ENUM.PopPanelType.UniversalExchange);
        }
    }
    
    void OnPlayerUniversalFragment(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            return;
        }
    }
}
