/*
 * Computes a PID control vector from a ring buffer of recent errors and their time steps.
 * Initialize sets the gains and buffer size, and then Output is called once per step.
 */
using UnityEngine;

public class PIDVector
{
	float p;
	float i;
	float d;
	
	public void SetPID(float ip,float ii,float id)
	{
		this.p = ip;
		this.i = ii;
		this.d = id;
	}
	
	public PIDVector()
	{
		
	}
	
	
	/// <summary>
	/// The size passed to Initialize must not exceed these 32 slots.
	/// </summary>
	Vector3[] aError = new Vector3[32];
	float[] aTimeStep = new float[32];
	
	int size;
	Vector3 integral;
	Vector3 derivative;
	int errorCount;
	int lastCount;
	
	public void Initialize( float ip, float ii, float id, int isize )
	{
		this.SetPID(ip,ii,id);
		this.size = isize;
		this.errorCount = 0;
		this.lastCount = -1;
		this.integral = new Vector3(0.0f,0.0f,0.0f);
		this.derivative = new Vector3(0.0f,0.0f,0.0f);
	}
	
	
	public Vector3 Output( Vector3 ierror, float timeStep )
	{
		this.aError[this.errorCount] = ierror;
		this.aTimeStep[this.errorCount] = timeStep;
		
		this.integral.Set(0.0f,0.0f,0.0f);
		// The sum covers all size slots, including old samples and slots that are still zero, each
		// weighted by its own time step.
		for( int i = 0 ; i < this.size ; i ++ )
		{
			this.integral += (this.aError[i]*this.aTimeStep[i]);
		}
		
		this.derivative.Set(0.0f,0.0f,0.0f);
		// The first call after Initialize has no previous sample, so the derivative stays zero.
		if( this.lastCount >= 0 )
		{
			timeStep = Mathf.Clamp(timeStep,float.Epsilon,timeStep);
			this.derivative = (this.aError[this.errorCount]-this.aError[this.lastCount])/timeStep;
		}
		this.lastCount = this.errorCount;
		this.errorCount ++;
		
		if(this.errorCount >= this.size )
		{
			this.errorCount = 0;
		}
		
		return this.aError[this.lastCount]*this.p + this.derivative*this.d + this.integral*this.i;
	}
	
}
