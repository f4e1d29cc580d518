/*
 * Builds a horizontal list of dungeon cards for the selected season and tracks which card is
 * centred. Start filters StaticDb's dungeons to those with show_in_game above 0 in
 * GData.selectedSeasonDBID, sorts them by descending sort_order and then by id, and creates one
 * card for each. Each card gets its index, its database id, the shared podium and its dungeon
 * sprite. In FixedUpdate the scroll offset of the content is converted into an index in
 * GData.selectedDungeonID, which the cards read to decide which of them moves onto the podium.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using dorveno;
using LevelObjects;
using UnityEngine.UI;


namespace wbodungeonlist
{
	public class dungeonlist : MonoBehaviour
	{
		
		public Transform go_content;
		public Transform pb_dungeonitem;
		
		public Transform go_dungeonpodium;
		
		
		
		// Use this for initialization
		private float lastXpos = 0;
		/// <summary>
		/// Starts at 0, the index that is selected before any scrolling, so the change sound does
		/// not play for it.
		/// </summary>
		private int lastselID = 0;

		private AudioSource m_change;
		
		void Start ()
		{
			m_change = this.GetComponent<AudioSource>();
			Quaternion rot = new Quaternion(0, 0, 0, 0);
			int count = 0;
			
			var shownDungeons = StaticDb.Instance.dungeon
				.Where(d => d.Value.show_in_game.Value > 0 && d.Value.season_id.Value.Equals(dorveno.wboglobal.GData.selectedSeasonDBID))
				.OrderByDescending (d => d.Value.sort_order.Value).ThenBy(d => d.Value.id.Value)
				.ToDictionary(v => v.Key, v => v.Value);
			
			foreach(KeyValuePair<long, StaticData.dungeon> d in shownDungeons) 
			{
				
				Transform go = Instantiate(pb_dungeonitem, Vector3.zero, rot);
				go.SetParent( go_content );
				
				go.position = new Vector3(pb_dungeonitem.position.x, pb_dungeonitem.position.y, 0);
				go.GetComponent<RectTransform>().localPosition = Vector3.zero;
				go.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				go.transform.localRotation = rot;
				
				// count doubles as the card index, so elementID runs 0, 1, 2 and so on in list
				// order, matching the index FixedUpdate computes from the scroll offset.
				go.GetComponent<dungeonlist_item>().elementID = count;
				go.GetComponent<dungeonlist_item>().elementDBID = d.Value.id.Value;
				go.GetComponent<dungeonlist_item>().go_dungeonpodium = go_dungeonpodium;
				
				// Only the first card keeps its left spacer and only the last keeps its right
				// spacer. With three cards, card 0 keeps its left spacer, card 1 keeps neither and
				// card 2 keeps its right spacer; a single card keeps both.
				if(count != 0)
				{
					go.FindChild("leftspacer").gameObject.SetActive(false);
				}
				if(count < (shownDungeons.Count -1) )
				{
					go.FindChild("rightspacer").gameObject.SetActive(false);
				}
				count++;
				
				
				go.transform.localScale = new Vector3(1, 1, 1);
				
				
				
				// The sprite prefab is looked up by dungeon id. It is placed under the card's
				// "dungeonview" node as the first sibling, so it is drawn behind that node's other
				// UI children.
				Transform dungeonview = UnityEngine.Object.Instantiate<Transform>(LevelObjects.Factory.Instance.m_dungeonSprites[d.Value.id.Value]);
				dungeonview.transform.SetParent (go.FindChild("dungeonview").transform, false);
				dungeonview.transform.SetAsFirstSibling();
			}
			
			// The content width is the card count times the grid cell width, for example 5 × 300 =
			// 1500. This lets the scroll rect reach the last card.
			go_content.GetComponent<RectTransform>().sizeDelta = new Vector2((count * go_content.GetComponent<GridLayoutGroup>().cellSize.x), go_content.GetComponent<RectTransform>().rect.height );
		}
		
		void FixedUpdate()
		{
			if(go_content.GetComponent<RectTransform>().localPosition.x != lastXpos  )
			{
				lastXpos = go_content.GetComponent<RectTransform>().localPosition.x;
				// The index is the whole number of cell widths scrolled, in either direction. An
				// offset of -650 with cells 300 wide gives floor(650 / 300) = 2.
				dorveno.wboglobal.GData.selectedDungeonID = Mathf.FloorToInt( Mathf.Abs(lastXpos) / go_content.GetComponent<GridLayoutGroup>().cellSize.x) ;
				if (dorveno.wboglobal.GData.selectedDungeonID != lastselID) 
				{
					// The sound plays only when the computed index changes, not for every pixel
					// the content moves.
					m_change.Play();
					lastselID = dorveno.wboglobal.GData.selectedDungeonID;
				}
			}
		}
		
		public void TryBuySelected()
		{
			// Only when GData reports a successful purchase does the scene selector two levels up
			// hide its ready, not-ready and buy buttons and show its start button.
			if(dorveno.wboglobal.GData.TryBuyDungeon())
			{
				transform.parent.parent.GetComponent<scene_dungeonselector>().btnNotRedy.gameObject.SetActive(false);
				transform.parent.parent.GetComponent<scene_dungeonselector>().btnRedy.gameObject.SetActive(false);
				transform.parent.parent.GetComponent<scene_dungeonselector>().btnStart.gameObject.SetActive(true);
				transform.parent.parent.GetComponent<scene_dungeonselector>().btnBuy.gameObject.SetActive(false);
			}
		}
		
		
	}
}
