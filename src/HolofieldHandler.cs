/*
 * Shows a translucent copy of the ship's avatar that drifts around the ship by an offset the
 * server picks and replicates to clients. On the server, the offset eases toward a random target
 * each frame, and a new target is drawn when the offset arrives. Every instance places the copy at
 * the ship's position plus the offset, with the ship's rotation, and shows it only while the ship
 * is in sight.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 3, sendInterval = 0.2f)]
public class HolofieldHandler : NetworkBehaviour
{
  private const float holofieldSwitchSpeed = 1f;

  [SyncVar]
  public Vector3 currentOffset;

  private Vector3 currentTarget;

  private GameObject projection;

  private Ship ship;

  private void Awake()
  {
		ship = GetComponent<Ship>();
	}
  private void Start()
	{
    projection = new GameObject("Projection");
    projection.AddComponent<SpriteRenderer>().sprite = ship.shipGraphics.avatar;
    projection.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.3f);
    projection.layer = LayerMask.NameToLayer("Ship1");
    projection.transform.position = ship.transform.position;
	}
  private void OnDestroy()
	{
    Destroy(projection);
	}

  public Vector3 GetOffset()
	{
    return currentOffset;
	}

  private void Update()
  {
    if (isServer)
    {
      // A new target is drawn once the offset comes within 0.05 units. Lerp only approaches its
      // target, so without this margin the offset would never reach it exactly.
      if (Vector3.Distance(currentTarget, currentOffset) <= 0.05f)
      {
        // x and y are each uniform in [-range, range]; z stays 0.
        currentTarget = new Vector3(Random.Range(ShipConfig.instance.holofieldDistortionRange * -1f, ShipConfig.instance.holofieldDistortionRange), Random.Range(ShipConfig.instance.holofieldDistortionRange * -1f, ShipConfig.instance.holofieldDistortionRange));
      }
      // Assigning through the property marks dirty bit 1 so the new value is sent. With a
      // deltaTime of 0.016 and a speed of 1, each frame closes about 1.6% of the remaining gap.
      NetworkcurrentOffset = Vector3.Lerp(currentOffset, currentTarget, Time.deltaTime * holofieldSwitchSpeed);
    }

    projection.transform.position = ship.transform.position + currentOffset;
    projection.transform.rotation = ship.transform.rotation;
    projection.SetActive(ship.sightState == SightInfo.State.InSight);
  }

  private void UNetVersion()
  {
  }
  public Vector3 NetworkcurrentOffset
  {
    get
    {
      return currentOffset;
    }
    [param: In]
    set
    {
      SetSyncVar(value, ref currentOffset, 1u);
    }
  }
  public override int GetNetworkChannel()
  {
    return 3;
  }
  public override float GetNetworkSendInterval()
  {
    return 0.2f;
  }
  public override bool OnSerialize(NetworkWriter writer, bool forceAll)
  {
    if (forceAll)
    {
      writer.Write(currentOffset);
      return true;
    }
    var wroteDirtyBits = false;
    if ((syncVarDirtyBits & 1u) != 0u)
    {
      if (!wroteDirtyBits)
      {
        writer.WritePackedUInt32(syncVarDirtyBits);
        wroteDirtyBits = true;
      }
      writer.Write(currentOffset);
    }
    // With nothing dirty, the bits are still written because the reader always reads them;
    // returning false reports no change.
    if (!wroteDirtyBits)
    {
      writer.WritePackedUInt32(syncVarDirtyBits);
    }
    return wroteDirtyBits;
  }
  public override void OnDeserialize(NetworkReader reader, bool initialState)
  {
    if (initialState)
    {
      currentOffset = reader.ReadVector3();
      return;
    }
    var dirtyBits = (int)reader.ReadPackedUInt32();
    if ((dirtyBits & 1) != 0)
    {
      currentOffset = reader.ReadVector3();
    }
  }
}
