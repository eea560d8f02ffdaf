/*
 * Keeps a global registry of named setting groups and lets components copy a registered group's
 * values and react when they change. RegisterSettingsGroup returns the existing group of that name
 * or creates one, and ApplySettingsGroup copies another group's settings into a registered one.
 * Check fills an uninitialized group from the registry entry of the same name. It then runs the
 * callback once per pending change, because ProcessChanged clears the flag it reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace OBRIFEN
{
	public static class GameSettings {
	    public static Dictionary<string, SettingsGroup> registeredSettingsGroups = new Dictionary<string, SettingsGroup>();
		
	    public static SettingsGroup RegisterSettingsGroup(string name)
		{
			SettingsGroup newgroup = null;

			if(registeredSettingsGroups.ContainsKey(name)) {
		        newgroup = registeredSettingsGroups[name];
			} else {
				newgroup = new SettingsGroup(name);
		        registeredSettingsGroups.Add(newgroup.name, newgroup);
			}
			
	        return newgroup;
	    }
		
		public static void ApplySettingsGroup(string key, SettingsGroup sg)
		{
			// An unknown key is ignored without any message.
			if(GameSettings.registeredSettingsGroups.ContainsKey(key)) {
				SettingsGroup registeredSettingsGroup = registeredSettingsGroups[key];

				registeredSettingsGroup.Apply(sg);
			}
		}
		
		public static void ImportSettings()
		{
        }
		
		public static bool AreSettingsReady(SettingsGroup sg) {
			if( sg.IsInitialized() ) {
				return true;
			}
			
			return false;
		}
		
		public static bool ProcessSettingsChanged(SettingsGroup sg) {
			if(sg.ProcessChanged()) {
				return true;
			}
			
			return false;
		}
		
		public delegate void OnSettingsChanged();
		public static bool Check(SettingsGroup sg, OnSettingsChanged osc = null) { // THIS WILL ONLY RETURN FALSE IF YOU TRY TO UPDATE WITH THE WRONG GROUP NAME. 
			if(!sg.IsInitialized()) {
				if(registeredSettingsGroups.ContainsKey(sg.name)) {
					sg.Apply((SettingsGroup)registeredSettingsGroups[sg.name]);
				} else {
					return false;
				}
			}
			
			if(sg.ProcessChanged()) {
				if(osc != null)
					osc();
			}
			
			return true;
		}
		
		[System.Serializable]
		public class Alias {
			public string key;
			
			public Alias(string k) {
				key = k;
			}
		}
		
		[System.Serializable]
		public class Setting
		{
			public string name;
			public float fvalue;
			public string svalue;
		}
		
		[System.Serializable]
		public class SettingsGroup
		{
			private bool initialized = false;
			private bool changed = false;
			
			public string name;
			public Dictionary<string, Setting> settings = new Dictionary<string, Setting>();
			
			public SettingsGroup(string n) {
				name = n;
			}

			/// <summary>
			/// Read-and-clear: returns true once per Apply or SetInitialized, so only the first
			/// caller after a change sees it.
			/// </summary>
			public bool ProcessChanged() {
				if(changed) {
					changed = false;
					return true;
				}
					
				return false;
			}
			
			public bool IsInitialized() {
				return initialized;
			}
			
			public void SetInitialized() {
				initialized = true;
				changed = true;
			}

			public void Apply(SettingsGroup sg)
			{
				// Copies the dictionary but not the Setting objects, so both groups share the same
				// entries and see each other's edits to them.
				settings = new Dictionary<string, Setting>(sg.settings);
				initialized = true;
				changed = true;
			}
			
			private Setting GetSetting(Alias sa) {
				 if(settings.ContainsKey(sa.key)) {
					return settings[sa.key];
				} else {
					// For a missing key an error is logged; GetString then returns null, and
					// GetInt and GetFloat return 0.
					Debug.LogError(name + " does not have a key! " + sa.key);
				}
				
				return null;
			}
			
			public string GetString(Alias sa)
			{
				Setting s = GetSetting(sa);
				
				if(s != null) {
					return s.svalue;
				}
				
				return null;
			}
			
			public int GetInt(Alias sa)
			{
				Setting s = GetSetting(sa);
				
				if(s != null) {
					// The cast truncates toward zero, e.g. 2.7 gives 2 and -2.7 gives -2.
					return (int)s.fvalue;
				}
				
				return 0;
			}
			
			public float GetFloat(Alias sa)
			{
				Setting s = GetSetting(sa);
				
				if(s != null) {
					return s.fvalue;
				}
				
				return 0;
			}
		}
	}
}
