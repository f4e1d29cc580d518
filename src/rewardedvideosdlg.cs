/*
 * Each time it is shown, initialises every video-ad button, then reapplies the first button's
 * current state.
 */
using UnityEngine;

public class rewardedvideosdlg : MonoBehaviour
{
	public WBOffline.dialogs.VideoAdsBtn[] m_buttons;

	void OnEnable()
	{
		foreach (var button in m_buttons)
		{
			button.Init();
		}
		m_buttons[0].TrySetState(m_buttons[0].State);
	}
}
