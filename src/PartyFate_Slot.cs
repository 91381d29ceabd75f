/*
 * Fills one fate row with a name, a bonus value and a description whose listed characters or
 * equipment show white when met and gray when not. SetInfo picks the data source. For an owned
 * unit it reads the player's fate query, first fetching it and resuming in OnPlayer_Query_Fate if
 * none is cached. For an unowned unit it builds the entry from master data with every count at
 * zero. CheckFate then formats the text, and SetFate writes it to the three Text fields.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using APIClass;
using ENUM;

public class PartyFate_Slot : MonoBehaviour
{
    public Text name_text;

    public Text value_text;

    public Text info_text;

    /// <summary>
    /// Player entry being shown; fate_list maps each requirement key to a count, and a count of 0
    /// marks that requirement as unmet.
    /// </summary>
    private Player_Query_Fate.Fate_Data data;

    /// <summary>
    /// Master definition of the same fate, looked up by fateKey; supplies the type, name and
    /// description used by CheckFate.
    /// </summary>
    private APIClass.Master_Data.Fate_Data fateData;

    private bool isHaveUnit;

    private string whiteColor = "FFFFFFFF";

    private string grayColor = "969696FF";

    private string unitID = string.Empty;

    private string fateKey = string.Empty;

    /// <summary>
    /// SetFate hides value_text for type "2" rows, so turning it back on here lets a reused slot
    /// start with the value visible.
    /// </summary>
    private void OnDisable()
    {
        value_text.gameObject.SetActive(true);
    }

    public void SetInfo(string id, int index)
    {
        unitID = id;
        isHaveUnit = MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(unitID);

        if (isHaveUnit)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Fate() == null)
            {
                // The query is asynchronous: index goes along as the request's extra argument and
                // returns as userData in OnPlayer_Query_Fate, which finishes the setup, so
                // CheckFate must not run on this path.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Fate(int.Parse(unitID), OnPlayer_Query_Fate, true, index);
                return;
            }
            else
            {
                SetFateData(index);
            }
        }
        else
        {
            // Without the unit there is no player fate data, so the entry is built from master
            // data with every count at 0, which renders every requirement gray.
            data = new Player_Query_Fate.Fate_Data();
            fateKey = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_fate_data.GetData(unitID).fates[index];
            fateData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().fate_data.GetData(fateKey);

            data.type = fateData.type.ToString();
            data.property = fateData.property;
            data.prop_value = fateData.prop_value;
            data.fate_list = new System.Collections.Generic.Dictionary<string, int>();

            // 1:角色, 2:裝備, 3:漲幅
            if (data.type == "1")
            {
                // Type "1" lists several characters; entries equal to "0" are skipped, so
                // para_list {"101","102","0"} yields two requirements.
                for (int i = 0; i < fateData.para_list.Length; i++)
                {
                    if (fateData.para_list[i] != "0")
                    {
                        data.fate_list.Add(fateData.para_list[i], 0);
                    }
                }
            }
            else
            {
                // Other types carry a single requirement, taken from the first parameter only.
                data.fate_list.Add(fateData.para_list[0], 0);
            }
        }

        CheckFate();
    }

    private void SetFateData(int index)
    {
        data = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Fate().fate_data.GetDataByIndex(index);
        fateKey = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Fate().fate_data.GetKeyByIndex(index);
        fateData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().fate_data.GetData(fateKey);
    }

    private string GetValue(float value)
    {
        // Gives text such as "<X + Y>", where X is the property's type label and Y is the value
        // formatted for that property.
        string rule = "<{0} + {1}>";

        return string.Format(rule, 
            MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(data.property),
            MonoBehaviourSingleton<DataManager>.Instance.GetValueString(data.property, value));
    }

    private void SetFate(string type, bool isHaveFate, string name, string info)
    {
        float v = 0;
        v = data.prop_value;

        // The title turns gray when any requirement is unmet.
        name_text.color = Utility.HexToColor(isHaveFate ? whiteColor : grayColor);
        value_text.gameObject.SetActive(type != "2");
        name_text.text = name;
        value_text.text = GetValue(v);
        info_text.text = info;
    }

    private void CheckFate()
    {
        bool isHaveFate = true;
        string rgb = string.Empty;
        string format = "<color=#{0}>{1}</color>";
        string[] para_List = new string[Mathf.Max(data.fate_list.Count, 3)];
        int count = 0;

        if (data.type == "1")
        {
            foreach (string v in data.fate_list.Keys)
            {

                // Each name is colored on its own count, but a single zero count turns the whole
                // fate gray through isHaveFate.
                if (data.fate_list[v] == 0)
                {
                    isHaveFate = false;
                    rgb = grayColor;
                }
                else
                {
                    rgb = whiteColor;
                }

                para_List[count] = string.Format(format, rgb, Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(v).name));
                count++;
            }
        
            // The description takes exactly three names, so para_List always holds at least three
            // entries.
            SetFate(data.type, isHaveFate, Localization.GetString(fateData.name), Localization.GetString(fateData.description, para_List[0], para_List[1], para_List[2]));
        }
        else if (data.type == "2" || data.type == "3" )
        {
            string fateKey = string.Empty;
            string equipKey = string.Empty;
            EquipType equipType = EquipType.Weapon;

            // The loop leaves fateKey at the last key enumerated, so only one key is expected for
            // these types.
            foreach (string key in data.fate_list.Keys)
            {
                fateKey = key;
            }

            // Type "2" keeps Weapon; for type "3", key "4" selects Medal and any other key selects
            // Seal.
            if (data.type == "3") equipType = fateKey == "4" ? EquipType.Medal : EquipType.Seal;

            equipKey = MonoBehaviourSingleton<DataManager>.Instance.GetEquipName(unitID, equipType, data.fate_list[fateKey]);
            

            string tempName = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(equipKey).name;

            if (data.fate_list[fateKey] == 0)
            {
                isHaveFate = false;
                rgb = grayColor;
            }
            else
            {
                rgb = whiteColor;
            }

            para_List[count] = string.Format(format, rgb, Localization.GetString(tempName));
            // Equipment descriptions fill only the first placeholder.
            SetFate(data.type, isHaveFate, Localization.GetString(fateData.name), Localization.GetString(fateData.description, para_List[0]));
        }
    }

    #region Events
    /// <summary>
    /// A failed query leaves the slot's text as it was.
    /// </summary>
    private void OnPlayer_Query_Fate(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            SetFateData(Utility.LoadInt(userData));
            CheckFate();
        }
    }
    #endregion
}
