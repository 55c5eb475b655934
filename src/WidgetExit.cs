/*
 * Fades in a centred exit dialog, and its exit button quits the application after half a second.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WidgetExit : MenuWidget {

    UIWidget CenterContainer;

    void Start()
    {
        CenterContainer = transform.Find("Center Container").GetComponent<UIWidget>();
    }

    public void btnExit_Clicked()
    {
        Invoke("ExitIfLogoutWasUnseccussful",0.5f);
    }

    public void ExitIfLogoutWasUnseccussful()
    {
        Application.Quit();
    }

    void Update()
    {
        base.Update();

        CenterContainer.alpha = ShowPercent;
    }
}
