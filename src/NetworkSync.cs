using UnityEngine;
using System;

/// <summary>
/// Static stores the received value as is. Interpolate eases toward the last value received.
/// Extrapolate keeps adding a delta each update.
/// </summary>
public enum ENetSyncMode
{
	Static,
	Interpolate,
	Extrapolate
}

// These six smoothers are defined again in FloatLinearExtrapolator.cs, Vector3Extrapolator.cs,
// FloatLinearInterpolator.cs and Vector3Interpolator.cs, and a class is built once. The sync
// objects below need those ones: they add the extrapolator's per-update step to the current
// value, and the Reset after the first sample must go straight to it, not back to zero. So these
// are left out of the build.
#if false
[Serializable]
public class FloatLinearExtrapolator
{
	private float CurrentValue 			= 0.0f;

	private float CurrentDelta 			= 0.0f;

	public void Set( float val )
	{
		// The delta is measured from the accumulated value, not from the previous sample.
		this.CurrentDelta = val - this.CurrentValue;
	}
	
	public float Update( float dt )
	{
		this.CurrentValue += this.CurrentDelta * dt;
		return this.CurrentValue;
	}

	public void Reset()
	{
		this.CurrentValue = 0.0f;
		this.CurrentDelta = 0.0f;
	}
}

[Serializable]
public class Vector3LinearExtrapolator
{
	private Vector3 CurrentValue		= Vector3.zero;
	private Vector3 CurrentDelta		= Vector3.zero;
	
	public void Set( Vector3 val )
	{
		this.CurrentDelta	= val - this.CurrentValue;
	}
	
	public Vector3 Update( float dt )
	{
		this.CurrentValue += this.CurrentDelta * dt;
		return this.CurrentValue;
	}
	
	public void Reset()
	{
		this.CurrentValue = Vector3.zero;
		this.CurrentDelta = Vector3.zero;
	}
}

[Serializable]
public class QuaternionLinearExtrapolator
{
	private Quaternion CurrentValue 		= Quaternion.identity;

	private Quaternion CurrentDelta 		= Quaternion.identity;

	public void Set( Quaternion val )
	{
		this.CurrentDelta	= val * Quaternion.Inverse(this.CurrentValue);
	}
	
	public Quaternion Update( float dt )
	{
		// The result depends only on CurrentDelta and dt. At dt 0 it equals the delta itself.
		this.CurrentValue = this.CurrentDelta * Quaternion.Slerp(Quaternion.identity, this.CurrentDelta, dt);
		return this.CurrentValue;
	}
	
	public void Reset()
	{
		this.CurrentValue = Quaternion.identity;
		this.CurrentDelta = Quaternion.identity;
	}
}

[Serializable]
public class FloatLinearInterpolator
{
	private float CurrentValue 				= 0.0f;
	private float CurrentTarget				= 0.0f;
	
	public void Set( float val )
	{
		this.CurrentTarget = val;
	}
	
	public float Update( float ft )
	{
		// ft is the fraction of the remaining gap to close, and Mathf.Lerp clamps it to 0..1. From
		// 0 toward 10 at 0.5, successive calls give 5, then 7.5.
		this.CurrentValue = Mathf.Lerp(this.CurrentValue,this.CurrentTarget,ft);
		return this.CurrentValue;
	}
	
	public void Reset()
	{
		this.CurrentValue = 0.0f;
		this.CurrentTarget = 0.0f;
	}
}

[Serializable]
public class Vector3LinearInterpolator
{
	private Vector3 CurrentValue				= Vector3.zero;
	private Vector3 CurrentTarget				= Vector3.zero;
	
	public void Set( Vector3 val )
	{
		this.CurrentTarget	= val;
	}
	
	public Vector3 Update( float ft )
	{
		this.CurrentValue = Vector3.Lerp(this.CurrentValue,this.CurrentTarget,ft);
		return this.CurrentValue;
	}
	
	public void Reset()
	{
		this.CurrentValue = Vector3.zero;
		this.CurrentTarget = Vector3.zero;
	}
}

[Serializable]
public class QuaternionLinearInterpolator
{
	private Quaternion CurrentValue 			= Quaternion.identity;
	private Quaternion CurrentTarget			= Quaternion.identity;
	
	public void Set( Quaternion val )
	{
		this.CurrentTarget	= val;
	}
	
	public Quaternion Update( float ft )
	{
		this.CurrentValue = Quaternion.Slerp(this.CurrentValue,this.CurrentTarget,ft);
		return this.CurrentValue;
	}
	
	public void Reset()
	{
		this.CurrentValue = Quaternion.identity;
		this.CurrentTarget = Quaternion.identity;
	}
	
}
#endif


[Serializable]
public class FloatNetSyncObject
{
	public ENetSyncMode SyncMode					= ENetSyncMode.Interpolate;

	public float InterpolationFactor				= 0.7f;
	
	private float CurrentValue							= 0;

	private FloatLinearExtrapolator Extrapolator  = new FloatLinearExtrapolator();

	private FloatLinearInterpolator Interpolator  = new FloatLinearInterpolator();
	
	public FloatNetSyncObject()
	{
		this.SyncMode = ENetSyncMode.Interpolate;
		this.InterpolationFactor = 0.7f;
	}
	
	public void Set(float val)
	{
		if( this.SyncMode == ENetSyncMode.Extrapolate )
		{
			this.Extrapolator.Set(val);
		}
		else if( this.SyncMode == ENetSyncMode.Interpolate )
		{
			this.Interpolator.Set(val);
		}
		else
		{
			this.CurrentValue = val;
		}
	}
	
	/// <summary>
	/// dt drives extrapolation, and interpdelta, which is a fraction of one network tick, drives
	/// interpolation. In Static mode the last value set is returned unchanged.
	/// </summary>
	public float Update( float dt, float interpdelta, float curpos )
	{
		if( this.SyncMode == ENetSyncMode.Extrapolate )
		{
			this.CurrentValue = curpos + this.Extrapolator.Update(dt);
		}
		else if( this.SyncMode == ENetSyncMode.Interpolate )
		{
			// For example, interpdelta 0.1 with factor 0.7 closes 7% of the gap this frame.
			this.CurrentValue = this.Interpolator.Update(interpdelta*this.InterpolationFactor);
		}
		
		return this.CurrentValue;
	}

	/// <summary>
	/// Static mode has no smoother, so CurrentValue is kept.
	/// </summary>
	public void Reset()
	{
		if( this.SyncMode == ENetSyncMode.Extrapolate )
		{
			this.Extrapolator.Reset();
		}
		else if( this.SyncMode == ENetSyncMode.Interpolate )
		{
			this.Interpolator.Reset();
		}
	}
}

[Serializable]
public class Vector3NetSyncObject
{
	public ENetSyncMode SyncMode				= ENetSyncMode.Interpolate;
	
	public float InterpolationFactor 			= 0.7f;

	private Vector3 CurrentValue				= Vector3.zero;

	private Vector3LinearExtrapolator Extrapolator  		= new Vector3LinearExtrapolator();

	private Vector3LinearInterpolator Interpolator  		= new Vector3LinearInterpolator();
	
	public Vector3NetSyncObject()
	{
		this.SyncMode = ENetSyncMode.Interpolate;
		this.InterpolationFactor = 0.7f;
	}
	
	public void Set(Vector3 val)
	{
		if( this.SyncMode == ENetSyncMode.Extrapolate )
		{
			this.Extrapolator.Set(val);
		}
		else if( this.SyncMode == ENetSyncMode.Interpolate )
		{
			this.Interpolator.Set(val);
		}
		else
		{
			this.CurrentValue = val;
		}
	}
	
	public Vector3 Update( float dt, float interpdelta, Vector3 curpos )
	{
		if( this.SyncMode == ENetSyncMode.Extrapolate )
		{
			this.CurrentValue = curpos + this.Extrapolator.Update(dt);
		}
		else if( this.SyncMode == ENetSyncMode.Interpolate )
		{
			this.CurrentValue = this.Interpolator.Update(interpdelta*this.InterpolationFactor);
		}
		
		return this.CurrentValue;
	}

	public void Reset()
	{
		if( this.SyncMode == ENetSyncMode.Extrapolate )
		{
			this.Extrapolator.Reset();
		}
		else if( this.SyncMode == ENetSyncMode.Interpolate )
		{
			this.Interpolator.Reset();
		}
	}
}


[Serializable]
public class QuaternionNetSyncObject
{
	public ENetSyncMode SyncMode				= ENetSyncMode.Interpolate;
	
	public float InterpolationFactor 			= 0.7f;

	
	private Quaternion CurrentValue				= Quaternion.identity;

	private QuaternionLinearExtrapolator Extrapolator  		= new QuaternionLinearExtrapolator();

	private QuaternionLinearInterpolator Interpolator  		= new QuaternionLinearInterpolator();
	
	public QuaternionNetSyncObject()
	{
		this.SyncMode = ENetSyncMode.Interpolate;
		this.InterpolationFactor = 0.7f;
	}
	
	public void Set(Quaternion val)
	{
		if( this.SyncMode == ENetSyncMode.Extrapolate )
		{
			this.Extrapolator.Set(val);
		}
		else if( this.SyncMode == ENetSyncMode.Interpolate )
		{
			this.Interpolator.Set(val);
		}
		else
		{
			this.CurrentValue = val;
		}
	}
	
	public Quaternion Update( float dt, float interpdelta, Quaternion curpos )
	{

		if( this.SyncMode == ENetSyncMode.Extrapolate )
		{
			// Rotations compose by multiplication, whereas the position version adds.
			this.CurrentValue = curpos * this.Extrapolator.Update(dt);
		}
		else if( this.SyncMode == ENetSyncMode.Interpolate )
		{
			this.CurrentValue = this.Interpolator.Update(interpdelta*this.InterpolationFactor);
		}
		
		return this.CurrentValue;
	}
	
	public void Reset()
	{
		if( this.SyncMode == ENetSyncMode.Extrapolate )
		{
			this.Extrapolator.Reset();
		}
		else if( this.SyncMode == ENetSyncMode.Interpolate )
		{
			this.Interpolator.Reset();
		}
	}
}

/// <summary>
/// On the owner, this sends the listed transforms. On other peers, it smooths them toward the
/// received values.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class NetSyncObject : MonoBehaviour
{
	/// <summary>
	/// Data is only processed on every NetTickRate-th serialization call.
	/// </summary>
	public int NetTickRate						= 1;

	private float NetTickTime					= 1.0f;
	private int NetTickRateCounter;
	private float LastSyncTime					= 0;

	public int networkGroup = 1;


	[Serializable]
	public class SyncTransform
	{
		public Transform transform;
		public bool valid = false;
		public Vector3NetSyncObject				PositionSync = new Vector3NetSyncObject();
		
		public QuaternionNetSyncObject			RotationSync = new QuaternionNetSyncObject();

		public void Update(float dt, float interpdelta)
		{
			if (valid) {
				transform.position = PositionSync.Update (dt,interpdelta,transform.position);
				transform.rotation = RotationSync.Update (dt,interpdelta,transform.rotation);
			}
		}

		public void Set(Vector3 pos, Quaternion rot)
		{
			PositionSync.Set (pos);
			RotationSync.Set (rot);
			// Smoothing of a transform only starts after its first received sample.
			if( !this.valid )
			{
				this.Reset();
				this.valid = true;
			}
		}

		public void Invalidate()
		{
			this.valid = false;
		}


		public void Reset()
		{
			PositionSync.Reset();
			RotationSync.Reset();
		}
	}

	public SyncTransform[]		SyncTransformList ;
	public MonoBehaviour[]		SyncScriptList ;
	

	public void Awake()
	{
		if( this.GetComponent<NetworkView>() )
		{
			this.GetComponent<NetworkView>().group = this.networkGroup;
		}
	}

	public void Reset()
	{
		for( int i=0;i< this.SyncTransformList.Length;i++)
		{
			if( this.SyncTransformList[i].transform == null )
				continue;
			this.SyncTransformList[i].Reset();
		}
	}
	public void Invalidate()
	{
		for( int i=0;i< this.SyncTransformList.Length;i++)
		{
			if( this.SyncTransformList[i].transform == null )
				continue;
			this.SyncTransformList[i].Invalidate();
		}
	}
	
	public void Update()
	{
		// The owner's transforms are the source, so they are never smoothed.
		if (Utility.isNetworkViewMine (this.gameObject.GetComponent<NetworkView> ()))
				return;

		// Tick length in seconds. For example, rate 1 at sendRate 15 gives about 0.067 s.
		this.NetTickTime = this.NetTickRate * (1.0f / Network.sendRate );

		float curdelta = Time.time - this.LastSyncTime;
		// If nothing has arrived for two ticks (about 0.133 s in the example above), transforms
		// are left where they are.
		if(curdelta >= this.NetTickTime*2.0f)
		{
			return;
		}

		float dt = Time.deltaTime;
		// This frame's share of a tick. For example, 0.016 / 0.067 is about 0.24.
		float interpdelta = dt/this.NetTickTime;
		for (int i = 0; i < this.SyncTransformList.Length; i++) {
			this.SyncTransformList [i].Update (dt,interpdelta);
		}
	}

	private void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		// With a rate of 3, only calls 3, 6, 9 and so on read or write.
		this.NetTickRateCounter++;
		if( this.NetTickRateCounter >= this.NetTickRate )
		{
			this.NetTickRateCounter = 0;
		}
		else
		{
			return;
		}
		this.LastSyncTime = Time.time;
		// Entries are written back to back with no tags. Sender and receiver must list the same
		// transforms in the same order, with the same null slots.
		for(int i=0;i< this.SyncTransformList.Length;i++)
		{
			if( this.SyncTransformList[i].transform == null )
				continue;
			
			SyncTransform syncData = this.SyncTransformList[i];
			
			Vector3 pos = syncData.transform.position;
			Quaternion rot = syncData.transform.rotation;
			// Serialize writes these values when sending and overwrites them with the received
			// ones when reading.
			stream.Serialize( ref pos );
			stream.Serialize( ref rot );
			
			if( stream.isReading )
			{
				syncData.Set( pos, rot );
			}
		}
		
		// Scripts follow all transforms in list order. Only components implementing INetSyncScript
		// take part, and empty or destroyed slots are skipped.
		for (int i = 0; i < this.SyncScriptList.Length; i++) {
			if( !this.SyncScriptList[i] )
				continue;
			
			INetSyncScript script = this.SyncScriptList[i] as INetSyncScript;
			
			if( script != null )
			{
				script.OnSerializeNetSyncScript(stream,info);
			}
		}
	}
}
