using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the carrier draw panel for the selected carriers' bays of one type, so the next drag sets
/// their flight path.
/// </summary>
public class CarrierPathButton : MonoBehaviour
{
	public CarrierDrawPanel panel;
	public CarrierBay.Type type;

	public void OnClick()
	{
		List<CarrierBayHandler> bays = new List<CarrierBayHandler>();
		foreach (SelectionHandler selected in SelectionManager.instance.selected)
			if (selected != null && selected.GetComponentInParent<CarrierBayHandler>() != null)
				bays.Add(selected.GetComponentInParent<CarrierBayHandler>());
		panel.StartWatchingDrawPath(bays, type);
	}
}
