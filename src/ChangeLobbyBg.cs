/*
 * Clicking option_btn plays the door's "CloseDoor" clip. ChangeBg, which this class never calls
 * itself, steps the lobby background to the next texture and wraps to the first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeLobbyBg : MonoBehaviour 
{
    public GameObject option_btn;

    public Texture[] backgrounds;
    public RawImage bg_rawImage;
    public Animation door_animation;

    int bg_index;
	

	// Use this for initialization
	void Start () 
	{
        EventListener.Get(option_btn).onClick += CloseDoor;
	}
	
    public void ChangeBg()
    {
        // Wraps around: with 3 textures, index 2 goes back to 0.
        bg_index = (bg_index + 1) >= backgrounds.Length ? 0 : bg_index + 1;

        bg_rawImage.texture = backgrounds[bg_index];
    }

    void CloseDoor(GameObject btn)
    {
        door_animation.enabled = true;
        door_animation.Play("CloseDoor", PlayMode.StopAll);
    }
}
