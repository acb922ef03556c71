namespace Pathfinding {
	/** How much information to log about paths.
	 * \see AstarPath.logPathResults
	 */
	public enum PathLog {
		/** As little logging as possible. Time calculations. */
		None,

		/** Log semi-detailed info;
		 * Only time calculations */
		Normal,

		/** Log all debug info and calculate some extra information;
		 * Time calculations and logs all paths */
		Heavy,

		/** Saves the log to logs[AstarPath::logCursor] and time to runTimes[\link Pathfinding.PathResult.CompleteState state\endlink].
		 * Only time calculations.
		 */
		InGame,

		/** Logs if there was an error.
		 * Show a log window if there has been an error, does not log anything if there hasn't been an error.
		 * \note This setting does not work well with thread unsafe calculations such as GetNearest (without the hints parameter) or with the 'start'/'end' points to paths (which are not calculated with for instance MultiTargetPath)
		 */
		OnlyErrors
	}
}
