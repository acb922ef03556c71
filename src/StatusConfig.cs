/*
 * Scene singleton that indexes the StatusData assets by their type in Awake, so lookups by
 * Status.Type are dictionary reads; two assets of the same type make Awake throw, and looking up
 * an unlisted type throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatusConfig : MonoBehaviour {
    public static StatusConfig instance;
    public StatusData[] statusData;

	Dictionary<Status.Type, StatusData> statusDict = new Dictionary<Status.Type, StatusData>();

	private void Awake() {
		instance = this;
		for (int i = 0; i < statusData.Length; i++) {
			statusDict.Add(statusData[i].type, statusData[i]);
		}
	}

	public StatusData GetStatusData(Status.Type type) {
		return statusDict[type];
	}

	public Sprite GetStatusSprite(int type) {
		return statusDict[(Status.Type)type].icon;
	}

	public string GetStatusDescription(Status.Type type) {
		return statusDict[type].description;
	}
}
