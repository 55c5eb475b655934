/*
 * Shows every UTF-16 code unit of the input as four hex digits, rebuilt every frame: "A" shows as
 * "0041 ". An empty input shows "Please Enter".
 */
using UnityEngine;

public class ShowUnicode : MonoBehaviour
{
    UIInput input;

    public UILabel UnicodeLable;

    void Start()
    {
        input = GetComponent<UIInput>();
    }

    void Update()
    {
        // Cleared first because the code units are appended to the label text one by one.
        UnicodeLable.text = "";

        if (input.value.Length > 0)
        {
            string str = input.value;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                UnicodeLable.text += string.Format("{0:X4} ", (int)c);
            }
        }
        else
        {
            UnicodeLable.text = "Please Enter";
        }
    }
}
