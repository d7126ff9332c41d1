	/// <summary>
	/// Defines the behavioural state for the AI. The StateController
	/// can reference this output to become the current state.
	/// </summary>
	public enum StateType
	{
		/// <summary>
		/// ENERGY_COLLECT is zero and therefore the default state for unset fields.
		/// </summary>
		ENERGY_COLLECT,
		OBSTACLE_AVOID,
		PLANET_SEEK,
		BOUNTY_SEEK,
		PLAYER_CONTROL,
		AI_PLAYER,
		AI_JUMP,
		DERP_AROUND
	}
