/*
 * Holds four float stats wrapped in StatParam objects and lists them in a fixed order in
 * paramList. CopyOther, Add, Mul and Sub use those matching indices to combine two instances field
 * by field. The parameterless and float constructors overwrite the field defaults through Reset,
 * so new MonsterStats() starts with every stat at zero.
 */
using System;
using System.Collections.Generic;

using Boomlagoon.JSON;

[Serializable]
public class MonsterStats 
{
	public StatParam maxRunSpeed = new StatParam(15.0f);
	public StatParam acceleration = new StatParam(5.0f);
	public StatParam boostChargeRate = new StatParam(1.0f);
	public StatParam boostUnlocked = new StatParam(0.0f);
	
	bool init = false;
	
	List<StatParam> paramList = null;

	public MonsterStats(JSONObject obj)
	{
		Init();
		
		FillFromJSON(obj);
	}

	public MonsterStats(MonsterStats def)
	{
		Init();
		
		CopyOther(def);
	}
	
	public MonsterStats()
	{
		Init();
		
		Reset(0.0f);
	}

	public MonsterStats(float def)
	{
		Init();
		
		Reset(def);
	}
	
	public void Init()
	{
		if (init)
			return;
		
		// This order decides which entries line up in the element-wise operations; for example,
		// index 1 is acceleration in both instances.
		paramList = new List<StatParam>();
		paramList.Add(maxRunSpeed);
		paramList.Add(acceleration);
		paramList.Add(boostChargeRate);
		paramList.Add(boostUnlocked);
	}
	
	public void Reset(float val = 0.0f)
	{
		Init();
		
		foreach(StatParam param in paramList)
		{
			param.value = val;
		}
	}
	
	void Read(ref float val, string key, JSONObject obj)
	{
		Init();
		
		// When the key is absent, the value is left untouched, so the caller keeps its default.
		if (obj.ContainsKey(key))
		{
			val = (float)obj[key].Number;
		}
	}
	
	void Read(ref string val, string key, JSONObject obj)
	{
		Init();
		
		if (obj.ContainsKey(key))
		{
			val = (string)obj[key].Str;
		}
	}
	
	public void FillFromJSON(JSONObject obj)
	{
		Init();
	}
	
	public void CopyOther( MonsterStats other )
	{
		Init();
		other.Init();
		
		for(int i=0;i<paramList.Count;++i)
		{
			paramList[i].value = other.paramList[i].value;
		}
	}

	public void Add( MonsterStats other )
	{
		if ( other == null )
			return;
		
		Init();
		other.Init();
		
		for(int i=0;i<paramList.Count;++i)
		{
			// Element-wise sum; for example, maxRunSpeed 15 plus 3 gives 18. A null argument
			// leaves this instance unchanged.
			paramList[i].value = paramList[i].value + other.paramList[i].value;
		}
	}
	
	public void Mul( MonsterStats other )
	{
		if ( other == null )
			return;

		Init();
		other.Init();

		for(int i=0;i<paramList.Count;++i)
		{
			// Element-wise product, so multiplying by an instance built with new
			// MonsterStats(1.0f) leaves every value as it is.
			paramList[i].value = paramList[i].value * other.paramList[i].value;
		}
	}
	
	public void Sub( MonsterStats other )
	{
		if ( other == null )
			return;

		Init();
		other.Init();

		for(int i=0;i<paramList.Count;++i)
		{
			paramList[i].value = paramList[i].value - other.paramList[i].value;
		}
	}

	public JSONObject ToJSON()
	{
		Init();
		
		JSONObject obj = new JSONObject();

		return obj;
	}

	[Serializable]
	public class StatParam
	{
		public float value;
		
		public StatParam()
		{
			value = 0.0f;
		}

		public StatParam(float v)
		{
			value = v;
		}
	}
}
