using System.Collections.Generic;
using UnityEngine;

public static class AiHelper {
	/// <summary>
	/// Of candidate fleets of equal points, the one covering the most AI roles; then the one with the
	/// most threat; then the first.
	/// </summary>
	public static List<Ship> DetermineBestFleet(List<List<Ship>> fleets, Race.Type race) {
		List<Ship> best = null;
		int bestRoles = -1;
		float bestThreat = -1f;
		for (int i = 0; i < fleets.Count; i++) {
			int roles = CountRoles(fleets[i]);
			float threat = 0f;
			for (int j = 0; j < fleets[i].Count; j++) {
				threat += Heatmap.GetThreat(fleets[i][j]);
			}
			if (roles > bestRoles || (roles == bestRoles && threat > bestThreat)) {
				best = fleets[i];
				bestRoles = roles;
				bestThreat = threat;
			}
		}
		return best ?? new List<Ship>();
	}

	static int CountRoles(List<Ship> fleet) {
		List<ShipAi.ShipRole> roles = new List<ShipAi.ShipRole>();
		for (int i = 0; i < fleet.Count; i++) {
			ShipAi shipAi = fleet[i].GetComponent<ShipAi>();
			if (shipAi != null && !roles.Contains(shipAi.role)) {
				roles.Add(shipAi.role);
			}
		}
		return roles.Count;
	}
}
