/*
 * Online scoreboard. Initialize builds ten rows once by cloning the hidden SampleItem, then shows
 * one row per online player. RefreshTable pushes each row's current kills into its label.
 */
using UnityEngine;

public class GUIOnlineTable : MonoBehaviour
{
	public GUIOnlineTableItem SampleItem;

	private GUIOnlineTableItem[] OnlineItems; 

	public float ItemDist;

	public void Initialize() {
		if (OnlineItems == null) {
			OnlineItems = new GUIOnlineTableItem[10];
			SampleItem.gameObject.SetActive(false);
			for (int i=0; i < OnlineItems.Length; ++i) {
				GameObject g = GameObject.Instantiate(SampleItem.gameObject, SampleItem.transform.parent);
				GUIOnlineTableItem component = g.GetComponent<GUIOnlineTableItem>();
				// Row i sits i times ItemDist above the sample; a negative ItemDist stacks the
				// rows downward.
				component.transform.localPosition += Vector3.up * i * ItemDist;
				OnlineItems[i] = component;
			}
		}

		foreach (var item in OnlineItems) {
			item.gameObject.SetActive(false);
		}

		// OnlinePlayers.Count must not exceed the ten rows.
		for (int i = 0; i < MissionManager.OnlinePlayers.Count; ++i) {
			OnlineItems[i].SetPlayer(MissionManager.OnlinePlayers[i]);
		}
	}

	public void RefreshTable() {
		// Needs Initialize first, because the rows are created there.
		foreach (var item in OnlineItems) {
			item.RefreshScore();
		}
	}
}
