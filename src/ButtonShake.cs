/*
 * On each click, enables this object's Animation component and plays its "ButtonShake" clip,
 * stopping any other clip.
 */
using UnityEngine;

public class ButtonShake : MonoBehaviour
{
	// Use this for initialization
	void Start () 
	{
        EventListener.Get(this.gameObject).onClick += Shake;
	}

    void Shake(GameObject btn)
    {
        btn.GetComponent<Animation>().enabled = true;
        btn.GetComponent<Animation>().Play("ButtonShake", PlayMode.StopAll);
    }
}
