/*
 * Base for persisted on/off switches: Awake reads the saved state under PrefName and applies it.
 * Toggle flips the state, swaps the "On"/"Off" child objects, calls the virtual SetON or SetOFF
 * that subclasses override, and saves the result.
 */
using UnityEngine;

public class GUIOnOffToggle : MonoBehaviour 
{
    public string PrefName;
    public int InitialCond = 1;

    private GameObject SprOn;
    private GameObject SprOff;
    private int _Toggle = 1;

    void Awake()
    {
        SprOn = transform.Find("On").gameObject;
        SprOff = transform.Find("Off").gameObject;

        if (PlayerPrefs.HasKey(PrefName))
        {
            InitialCond = PlayerPrefs.GetInt(PrefName);
        }

        // A saved or default 0 flips the state from 1 to 0 through Toggle, which also saves it.
        // Any other value calls SetON directly, leaving the state at 1 and the children as placed.
        if (InitialCond == 0)
        {
            Toggle();
        }
        else
        {
            SetON();
        }
    }

    public void Toggle()
    {
        // Flips between 1 and 0; the value saved is this same 0/1 state.
        _Toggle = 1 - _Toggle;

        bool isOn = _Toggle == 1;
        SprOn.SetActive(isOn);
        SprOff.SetActive(!isOn);

        if (isOn)
        {
            SetON();
        }
        else
        {
            SetOFF();
        }

        PlayerPrefs.SetInt(PrefName, _Toggle);
    }

    public virtual void SetON()
    {

    }

    public virtual void SetOFF()
    {

    }

}
