/*
 * Tracks how many of each consumable item the player holds, keyed by item type in a dictionary
 * saved as JSON. AddItem creates an entry or increments an existing one. UseItem decrements only
 * when the count is positive. ApplyOldProfile replays beta items through AddItem and returns how
 * many it copied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;


namespace OBRIFEN {
		
	[System.Serializable]
	public class PlayerInventory {

        #region Beta_Back_Compatibility
        public int ApplyOldProfile(PlayerProfile pp, OBRIFEN_Beta.PlayerInventory inventory) {
                    int toReturn = 0;
                    foreach (OBRIFEN_Beta.PlayerInventory.Item item in inventory.m_ItemList) {
                        AddItem((Item.Type)item.m_Type, (int)item.m_Count);
                        toReturn++;
                    }
                return toReturn;
            }
        #endregion

		[JsonProperty]
		public Dictionary<Item.Type, Item> m_ItemDictionary = new Dictionary<Item.Type, Item>();
				
		public PlayerInventory() {}
					
		public void Reset() {
			//item.count is incremental
			m_ItemDictionary.Clear();
			// The upper bound is exclusive, so FreeUpgrade, RocketJump and SuperPerfect get 2
			// each, while BoostRefill and FreeMechanic get no entry.
			for(Item.Type i=Item.Type.FreeUpgrade;i<Item.Type.BoostRefill;++i) {
				AddItem(i,2);
			}
		}

		public void AddItem(Item.Type type, int count) {
			Item newItem = null ; 
			if(!m_ItemDictionary.ContainsKey(type)){
				newItem = new Item(type, count);
				m_ItemDictionary.Add(type, newItem);
			}
			else {
				// Counts accumulate on an existing type: adding 2 and then 3 gives 5.
				m_ItemDictionary[type].m_Count += count;
			}
		}

		public int GetItemCount(Item.Type type) {
			// A missing type counts as 0, so UseItem never indexes an absent key.
			if(!m_ItemDictionary.ContainsKey(type)) {
				return 0;
			}
			return m_ItemDictionary[type].m_Count;
		}
		
		public bool UseItem(Item.Type type) {
			if(GetItemCount(type)>0){
				m_ItemDictionary[type].Use();
				return true;
			}
			return false;
		}

		[System.Serializable]
		public class Item {
			public enum Type {
				FreeUpgrade,
				RocketJump,
				SuperPerfect,
				BoostRefill,
				FreeMechanic,
			}
			
			[JsonProperty]
			public Type m_Type;
			[JsonProperty]
			public int m_Count;

			public Item(Type type , int count) {
				m_Type = type;
				m_Count = count;
			}

			public void Use() {
				--m_Count;
			}
		}
	}
}
