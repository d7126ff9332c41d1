	/// <summary>
	/// This enum lists all the different behavioural states currently
	/// implemented. The state transition list attached to each state will
	/// then have a corresponding item in the list so that the desired transitions
	/// can be specified for each state.
	/// </summary>
	public enum TransitionType
	{
		/// <summary>
		/// Order differs from StateType, so casting between the two enums by value mismatches them.
		/// </summary>
		PLANET_SEEK_TRANSITION,
		ENERGY_CHASE_TRANSITION,
		OBSTACLE_AVOID_TRANSITION,
		BOUNTY_SEEK_TRANSITION,
		PLAYER_CONTROL_TRANSITION,
		AI_CONTROL_TRANSITION,
		AI_JUMP_TRANSITION,
		DERP_TRANSITION
	}
