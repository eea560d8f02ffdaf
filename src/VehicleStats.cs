/*
 * Holds a vehicle's price and performance numbers as StatParam objects so they can be copied,
 * summed and subtracted as a group. Init gathers the named fields into paramList in a fixed order.
 * CopyOther, Add and Sub pair entries by index, so every instance relies on that same order.
 */
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;

[System.Serializable]
public class VehicleStats{

	[System.Serializable]
	public class StatParam
	{
		public float value;
		public StatParam(){
			value = 0;
		}
		public StatParam(float v){
			value = v;
		}
	}

	public StatParam priceGold = new StatParam(1000.0f);
	public StatParam priceGem = new StatParam(10.0f);
	public StatParam tier = new StatParam(1.0f);
	public StatParam rating = new StatParam(0.0f);
	public StatParam deliveryTime = new StatParam(0.0f);
	public StatParam speed = new StatParam(10.0f);
	public StatParam acceleration = new StatParam(1.0f);
	public StatParam boostChargeRate = new StatParam(1.0f);

	bool init = false;
	/// <summary>
	/// Holds the same StatParam objects as the fields, so writing through the list changes the
	/// named fields.
	/// </summary>
	private List<StatParam> paramList;

	public VehicleStats(JSONObject obj){
		Init();
		FillFromJSON(obj);
	}
	public VehicleStats(VehicleStats def){
		Init();
		CopyOther(def);
	}
	/// <summary>
	/// Reset(0) overwrites the field initializers, so a default-built instance has every listed
	/// value at zero, including priceGold and speed.
	/// </summary>
	public VehicleStats(){
		Init();
		Reset(0.0f);
	}
	public VehicleStats(float def){
		Init();
		Reset(def);
	}
	
	public void Init(){
		if(init){
			return;
		}
		paramList = new List<StatParam>();
		paramList.Add(priceGold);
		paramList.Add(priceGem);
		paramList.Add(tier);
		paramList.Add(rating);
		paramList.Add(deliveryTime);
		paramList.Add(speed);
		paramList.Add(acceleration);
		paramList.Add(boostChargeRate);
	}
	public void Reset(float val = 0.0f){
		Init();
		for(int i=0;i<paramList.Count;i++)
		{
			paramList[i].value = val;
		}
	}

	/// <summary>
	/// Leaves val unchanged when the key is absent; the JSON number is narrowed from double to
	/// float.
	/// </summary>
	private void Read(ref float val, string key, JSONObject obj){
		Init();
		if(obj.ContainsKey(key))
		{
			val = (float)obj[key].Number;
		}
	}
	
	private void Read(ref string val, string key, JSONObject obj){
		Init();
		if(obj.ContainsKey(key))
		{
			val = obj[key].Str;
		}
	}
	
	public void FillFromJSON(JSONObject obj){
		Init();
	}
	
	public void CopyOther(VehicleStats other){
		Init();
		other.Init();
		for(int i=0;i<paramList.Count;i++)
		{
			paramList[i].value = other.paramList[i].value;
		}
	}
	/// <summary>
	/// A null argument does nothing; otherwise each value is added in place, so speed 10 plus 2.5
	/// gives 12.5.
	/// </summary>
	public void Add(VehicleStats other){
		if(other == null)
		{
			return;
		}
		Init();
		other.Init();
		for(int i=0;i<paramList.Count;i++)
		{
			paramList[i].value += other.paramList[i].value;
		}
	}
	public void Sub(VehicleStats other){
		if(other == null)
		{
			return;
		}
		Init();
		other.Init();
		for(int i=0;i<paramList.Count;i++)
		{
			paramList[i].value -= other.paramList[i].value;
		}
	}

	public JSONObject ToJSON(){
		Init();
		JSONObject jsonObj = new JSONObject();
		return jsonObj;
	}
	
}
