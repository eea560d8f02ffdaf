/*
 * Names an RPC target, either a list of players when isPlayer is true or an RPCMode when it is
 * false.
 */
using UnityEngine;

public class RPCDestination 
{
	public RPCDestination( params NetworkPlayer[] _aPlayer)
	{
		this.aPlayer = _aPlayer;
		this.isPlayer = true;
	}
	public RPCDestination(RPCMode rpcmode)
	{
		this.rpcMode = rpcmode;
		this.isPlayer = false;
	}

	public NetworkPlayer[] aPlayer
	{
		get;
		private set;
	}
	public RPCMode rpcMode
	{
		get;
		private set;
	}

	public bool isPlayer
	{
		get;
		private set;
	}
}
