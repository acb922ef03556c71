using UnityEngine;
using Pathfinding;

namespace Pathfinding {
	/** Can post process paths.
	 * \ingroup modifiers
	 */
	public interface IPathModifier {
		/** Called after every path search */
		void Apply (Path p);

		/** Called as soon as a path has been calculated, but before modifiers are executed.
		 * Useful if you need to store some auxillary path data in the path.
		 */
		void PreProcess (Path p);

		/** Order in which the Apply function is to be executed.
		 * Modifiers are executed in ascending order, e.g: -1, 0, 2, 4
		 */
		int Order { get; }
	}
}
