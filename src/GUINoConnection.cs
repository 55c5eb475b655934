/*
 * Shows a no-connection indicator that hides itself once MaxEnabledTime seconds pass after Show,
 * while lighting antenna objects one more per Interval and then wrapping back to none.
 */
using UnityEngine;

public class GUINoConnection : MonoBehaviour
{
    public float Interval = 1;
    public float MaxEnabledTime = 5;
    public GameObject[] Antennas;
    private float Timer;
    public void Show()
    {
        gameObject.SetActive(true);
        Timer = MaxEnabledTime;
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }
    void Update()
    {
        Timer -= Time.deltaTime;
        if (Timer < 0)
        {
            gameObject.SetActive(false);
        }

    
        // With Interval 1 and three antennas, this counts 0, 1, 2, 3, 0 over successive seconds,
        // and the first litCount antennas light.
        int litCount = Mathf.FloorToInt(Time.time / Interval) % (Antennas.Length + 1);
        for(int i =0; i != Antennas.Length; i++)
        {
            Antennas[i].SetActive(false);
            if(i < litCount)
            {
                Antennas[i].SetActive(true);
            }
          
        }
    }
}
