/*
 * Base for persisted three-way settings with L, M and H child objects. Start loads the saved
 * choice under PrefName, or InitialCond 2, and applies it. Each click moves to the next of 1, 2
 * and 3, shows the matching child, calls the virtual SetLOW, SetMED or SetHIGH that subclasses
 * override, and saves the value.
 */
using UnityEngine;

public class GUIThreeStateButton : MonoBehaviour 
{
    public string PrefName;
    public int InitialCond = 2;

    private float ButtonWidth;

    private GameObject L;
    private GameObject M;
    private GameObject H;

    protected int _Condition;
    





	void Start ()
    {
        L = transform.Find("L").gameObject;
        M = transform.Find("M").gameObject;
        H = transform.Find("H").gameObject;
        
        ButtonWidth = GetComponent<UISprite>().width;

        // A saved value takes priority over InitialCond.
        if (PlayerPrefs.HasKey(PrefName))
        {
            InitialCond = PlayerPrefs.GetInt(PrefName);
        }

        SetCondition(InitialCond);
	}



    public void Clicked()
    {
        // Cycles 1→2→3→1: for 3, 3 % 3 + 1 gives 1.
        SetCondition(_Condition % 3 + 1);
    }

    /// <summary>
    /// Values outside 1 to 3 change neither child objects nor hooks, but are still stored and
    /// saved.
    /// </summary>
    private void SetCondition(int cond)
    {
        _Condition = cond;

        switch (cond)
        {
            case 1:
                L.SetActive(true);
                M.SetActive(false);
                H.SetActive(false);

                SetLOW();
                break;

            case 2:
                L.SetActive(false);
                M.SetActive(true);
                H.SetActive(false);

                SetMED();
                break;

            case 3:
                L.SetActive(false);
                M.SetActive(false);
                H.SetActive(true);

                SetHIGH();
                break;

        }

        PlayerPrefs.SetInt(PrefName, cond);
    }

    public virtual void SetLOW()
    {

    }

    public virtual void SetMED()
    {

    }

    public virtual void SetHIGH()
    {

    }
}
