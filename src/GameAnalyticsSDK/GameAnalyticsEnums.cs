namespace GameAnalyticsSDK
{
    /// <summary>
    /// Undefined comes first and so is 0, the default of an unset field. Severity rises from Debug
    /// to Critical.
    /// </summary>
    public enum GAErrorSeverity
    {
		/// <summary>
		/// undefined (Do not use)
		/// </summary>
		Undefined,

		/// <summary>
		/// Debug (Debug/Testing related messages)
		/// </summary>
		Debug,

		/// <summary>
		/// Info (Used for app events like game started, paused, richPresence set etc)
		/// </summary>
		Info,

		/// <summary>
		/// Warning (Used for less important warnings that needs attention)
		/// </summary>
		Warning,

		/// <summary>
		/// Error (Used for app errors, like bug triggered)
		/// </summary>
		Error,

		/// <summary>
		/// Critical (Used for exceptions thrown by app)
		/// </summary>
		Critical
	}
	
	/// <summary>
	/// Undefined is 0 here too, so an unset gender is never read as male.
	/// </summary>
	public enum GAGender
	{
		/// <summary>
		/// undefined (Do not use)
		/// </summary>
		Undefined,
		male,
		female
	}
	
	/// <summary>
	/// Source adds resources and Sink spends them. The Undefined default is marked as not for use.
	/// </summary>
	public enum GAResourceFlowType
	{
		/// <summary>
		/// undefined (Do not use)
		/// </summary>
		Undefined,

		/// <summary>
		/// What source the resources is been used.
		/// eg. Purchase from App store, Quest Reward received
		/// </summary>
		Source,

		/// <summary>
		/// What source the resources is been spend.
		/// eg. Speedup, ManufactureMachineGunLvl1, Upgrade toys etc.
		/// </summary>
		Sink
	} 
	
	/// <summary>
	/// Start, Complete and Fail follow Undefined, so none of them is the default value.
	/// </summary>
	public enum GAProgressionStatus
	{
		/// <summary>
		/// undefined (Do not use)
		/// </summary>
		Undefined,

		/// <summary>
		/// Start event for a specific progression. Note the progression of Task ProgessionStatus.Complete event (but not a ProggressionStatus.Fail event)
		/// </summary>
		Start,

		/// <summary>
		/// Complete event for a specific progression. Note the progression of Task ProgessionStatus.Start event
		/// </summary>
		Complete,
		Fail
	}
}
