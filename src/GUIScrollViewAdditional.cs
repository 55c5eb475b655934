/*
 * Shows left and right scroll hints on a horizontal scroll view. Both are hidden when the content
 * nearly fits, and each is hidden once the view sits at that end.
 */
using UnityEngine;

public class GUIScrollViewAdditional : MonoBehaviour 
{
    public UISprite LeftIndicator;
    public UISprite RightIndicator;

    UIScrollBar ScrollBar;

    void Start () 
    {
        
        // The scroll bar is taken from the scroll view on this object; Update reads it every
        // frame.
        ScrollBar = GetComponent<UIScrollView>().horizontalScrollBar as UIScrollBar;
        
    }
	
    void Update()
    {
        // A bar size above 0.9 means the content is at most about a tenth wider than the view, so
        // no hints are shown.
        if (ScrollBar.barSize > 0.9f)
        {

            LeftIndicator.gameObject.SetActive(false);
            RightIndicator.gameObject.SetActive(false);
      
		}
        else
        {
            LeftIndicator.gameObject.SetActive(true);
            RightIndicator.gameObject.SetActive(true);

            // A value near 0 means the left end is reached and near 1 the right end; only one hint
            // is hidden at a time.
            if (ScrollBar.value < 0.01f)
            {
                LeftIndicator.gameObject.SetActive(false);
            }
            else
                if (ScrollBar.value > 0.99f)
            {
                RightIndicator.gameObject.SetActive(false);
            }
            
		}
    }


}
