/// <summary>
/// Runs states indexed by the integer value of an enum-like TID, each with start, update and end
/// callbacks. Initialize sizes the table from countId, which also serves as the "stay" result of an
/// update. Add registers states, and Update runs the active state's update callback.
/// </summary>
public class StateMachine<TID>
{
	public delegate void OnStateStart(TID prevState);
	public delegate TID OnStateUpdate(float deltaTime);
	public delegate void OnStateEnd(TID nextState);
	
	protected class State
	{
		public State(TID i, OnStateStart ss,OnStateUpdate su, OnStateEnd se)
		{
			this.id = i;
			this.Start = ss;
			this.Update = su;
			this.End = se;
		}

		public TID id
		{
			get;
			private set;
		}
		public OnStateStart Start
		{
			get;
			private set;
		}
		public OnStateUpdate Update
		{
			get;
			private set;
		}
		public OnStateEnd End
		{
			get;
			private set;
		}
	}
	
	protected State[] aState;
	protected object activeStateId;
	protected object countStateId;
	
	public StateMachine()
	{
		
	}
	
	public void Initialize(TID initialId, TID countId)
	{
		this.activeStateId = initialId;
		this.countStateId = countId;
		this.aState = new State[(int)this.countStateId];
	}
	
	public void Add( TID id, OnStateStart ss, OnStateUpdate su, OnStateEnd se )
	{
		object stateId = id;
		this.aState[(int)stateId] = new State(id,ss,su,se);
		// Registering the initial state starts it at once, passing countId as its previous state.
		if( (int)this.activeStateId == (int)stateId && ss != null )
		{
			aState[(int)this.activeStateId].Start((TID)this.countStateId);
		}
	}
	
	public void Update(float deltaTime)
	{
		object nextState = this.aState[(int)this.activeStateId].Update(deltaTime);
		// Any id other than countId ends the old state with the next id, then starts the new one
		// with the previous id.
		if( (int)nextState != (int)this.countStateId )
		{
			object prevState = this.activeStateId;
			if( this.aState[(int)this.activeStateId].End != null )
				this.aState[(int)this.activeStateId].End((TID)nextState);
			this.activeStateId = nextState;
			if( this.aState[(int)this.activeStateId].Start != null )
				this.aState[(int)this.activeStateId].Start((TID)prevState);
		}
	}
}
