/*
 * Types a label's text one character per Delay seconds of real time, so it keeps running while
 * time is scaled. SetText resets all state and restarts the coroutine. For right-to-left languages
 * each line is built backwards from its last character and the whole label is rebuilt at each
 * step; otherwise characters are appended in order.
 */
using AdvancedInspector;

using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class GUITypeWrite: MonoBehaviour 
{
	public float Delay = 0.2f;
	internal UILabel lblMain;

	private string DesText;
	private int charNo;
	private string[] lines;
	private string[] linesFinal;
	private int lineNo;
	
	public void SetText(string text)
	{
		lblMain = GetComponent<UILabel>();

		// Only left and right alignment are swapped to match the language direction; other
		// alignments are kept.
		if (lblMain.alignment == NGUIText.Alignment.Left || lblMain.alignment == NGUIText.Alignment.Right)
		{
			if (GameDic.Lang.LangAlign == GameLang.Alignment.RightToLeft)
			{
				lblMain.alignment = NGUIText.Alignment.Right;
			}
			else
			{
				lblMain.alignment = NGUIText.Alignment.Left;
			}
		}

		StopAllCoroutines();
		lblMain.text = "";
		DesText = text;
		charNo = 0;
		lblMain.alpha = 1;
		lines = text.Split('\n');
		linesFinal = new string[lines.Length];
		lineNo = 0;
		for (int i = 0; i < linesFinal.Length; i++)
		{
			linesFinal[i] = "";
		}

		// A coroutine cannot start on an inactive object, so in that case the label stays empty.
		if (text != "" && gameObject.activeInHierarchy)
			StartCoroutine(ShowNextChar());
	}
	
	IEnumerator ShowNextChar()
	{
		if (GameDic.Lang.LangAlign == GameLang.Alignment.RightToLeft)
		{
			while(true)
			{
				yield return new WaitForSecondsRealtime(Delay);
				if (lineNo >= lines.Length)
					break;

				if (lineNo < lines.Length)
				{
					var line = lines[lineNo];

					if (charNo < line.Length)
					{
						// Characters are prepended from the end of the line: for "abc" the line
						// grows as "c", "bc", "abc".
						linesFinal[lineNo] = line[line.Length - charNo - 1] + linesFinal[lineNo];
						charNo ++;
					}
					else
					{
						// Once a line is complete, one more tick passes with no visible change
						// while the counter moves to the next line.
						charNo = 0;
						lineNo++;
					}
				}

				lblMain.text = "";
				for (int i = 0; i < linesFinal.Length; i++)
				{
					lblMain.text += linesFinal[i];

					if (i != linesFinal.Length - 1) lblMain.text += "\n";
				}
			}
		}
		else
		{
			while (true)
			{
				yield return new WaitForSecondsRealtime(Delay);
				if (charNo >= DesText.Length)
					break;
				lblMain.text += DesText[charNo];
				charNo ++;
			}
		}
	}
}
