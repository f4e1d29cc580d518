/*
 * Shows one dungeon's card in the dungeon list: its wave progress, its win count against the wins
 * needed to unlock the next dungeon, and up to three stars. Start fills these labels from the
 * saved game data in dorveno.wboglobal.GData and the static tables in StaticDb. Each physics tick
 * the card compares the list's shared selection index, GData.selectedDungeonID, with its own
 * elementID. The card that matches writes its database id to GData.selectedDungeonDBID and moves
 * its view onto the shared podium; the other cards pull their views back under themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class dungeonlist_item : MonoBehaviour
{
	/// <summary>
	/// Position of this card in the list. It is compared with GData.selectedDungeonID to decide
	/// whether this card is the selected one.
	/// </summary>
	public int elementID;
	/// <summary>
	/// Database id of the dungeon, used as the key for the wave, progress, win and dungeon-table
	/// lookups.
	/// </summary>
	public int elementDBID;
	
	public Transform dungeonpref;
	public Transform go_dungeonpodium;
	
	
	/// <summary>
	/// The child named "dungeonview", found in Start. FixedUpdate moves it between this card and
	/// the podium.
	/// </summary>
	private Transform dungeonview;
	
	//progress
	public Transform txtProgress;
	public Text txtWins;
	public UnityEngine.UI.Image starOne;
	public UnityEngine.UI.Image starTwo;
	public UnityEngine.UI.Image starThree;
	
	
	/// <summary>
	/// Counts the distinct wave numbers among all waves whose dungeonid equals the given id. For
	/// example, waves numbered 1, 1, 2 and 3 give 3. An unknown id gives 0.
	/// </summary>
	int getWaveCount(int dungeon)
	{
		List<int> nr = new List<int> ();
		int counter =0;
		
		foreach(KeyValuePair<long, StaticData.waves> d in StaticDb.Instance.waves)
		{
			if(d.Value.dungeonid.Value == dungeon)
			{
				if(!nr.Contains(d.Value.number.Value))
				{
					nr.Add(d.Value.number.Value);
					counter ++;
				}
				
			}
			
		}
		return counter;
	}
	
	void Start ()
	{
		dungeonview = transform.FindChild("dungeonview");
		
		// Shows "progress/total waves", for example "2/5".
		txtProgress.GetComponent<Text>().text = dorveno.wboglobal.GData.getDungeonProgress(elementDBID).ToString() +"/"+ getWaveCount(elementDBID).ToString();
		
		var dungWins = dorveno.wboglobal.GData.getDungeonWins(elementDBID);
		var dungWinsForUnlock = StaticDb.Instance.dungeon[elementDBID].wins_fornextunlock.Value;
		txtWins.text = dungWins + "/" + dungWinsForUnlock;
		
		// The stars are hidden first, so a card that has fewer stars than before shows none of the
		// extra ones. Each star then switches on when starCount reaches its number, so a count of
		// 2 shows stars one and two, and any count above 3 shows all three.
		var starCount =  dorveno.wboglobal.GData.getStarCount(dungWins, dungWinsForUnlock);
		
		starOne.gameObject.SetActive(false);
		starTwo.gameObject.SetActive(false);
		starThree.gameObject.SetActive(false);
		
		if(starCount <= 0) return;
		
		if(starCount>=1) starOne.gameObject.SetActive(true);
		if(starCount>=2) starTwo.gameObject.SetActive(true);
		if(starCount>=3) starThree.gameObject.SetActive(true);
		
		
	}
	
	void FixedUpdate()
	{
		if(dorveno.wboglobal.GData.selectedDungeonID == elementID )
		{
			dorveno.wboglobal.GData.selectedDungeonDBID = elementDBID;
			
			// Lerp toward 90 by Time.deltaTime * 6 each tick. With a scale of 75 and a deltaTime
			// of 0.02 this gives 75 + 15 * 0.12 = 76.8, so the view grows gradually instead of
			// jumping.
			dungeonview.transform.localScale = Vector3.Lerp(dungeonview.localScale, new Vector3(90,90, 90), Time.deltaTime * 6 );
			// SetParent is called with worldPositionStays false and the position is then zeroed,
			// so the view sits centred on the podium whatever its previous parent was.
			dungeonview.SetParent(go_dungeonpodium, false);
			dungeonview.transform.localPosition = Vector3.zero;
			dungeonview.GetComponent<RectTransform>().localPosition = Vector3.zero;
			
		}
		else
		{
			// A card that is no longer selected shrinks toward 75 at the faster rate of 20 and
			// returns under its own transform, which frees the podium for the newly selected card.
			dungeonview.transform.localScale = Vector3.Lerp(dungeonview.localScale, new Vector3(75, 75, 75), Time.deltaTime * 20 );
			dungeonview.SetParent(transform, false);
			dungeonview.transform.localPosition = Vector3.zero;
			dungeonview.GetComponent<RectTransform>().localPosition = Vector3.zero;
		}
	}
}
