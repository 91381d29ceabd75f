/*
 * Each click on this object hides the current unit and shows the next one, wrapping after the
 * last; unit_index starts at 0.
 */
using UnityEngine;

public class ChangeUnit : MonoBehaviour 
{
    public GameObject[] units;

    int unit_index;

    void Start () 
	{
        EventListener.Get(this.gameObject).onClick += Change_Unit;
	}

    void Change_Unit(GameObject btn)
    {
        units[unit_index].SetActive(false);

        unit_index = (unit_index + 1) >= units.Length ? 0 : unit_index + 1;

        units[unit_index].SetActive(true);
    }
}
