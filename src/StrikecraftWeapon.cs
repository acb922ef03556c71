/*
 * Fires a strikecraft's weapon from the server: each frame Update checks that the target is within
 * range and within fireAngle of the craft's heading, then starts one firing cycle aimed at a
 * slightly jittered target position. A cycle either casts a laser ray that damages an enemy
 * IStrikeDamageable on the point-defense layers and tells clients to draw the beam, or launches a
 * pooled projectile; it can kill the craft, then blocks further fire for reloadSpeed seconds
 * through the firing flag. Init must run before Update, since it sets the craft read there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 1, sendInterval = 0.2f)]
public class StrikecraftWeapon : NetworkBehaviour {
    private const int MAX_TARGETS = 6;
	public float damage = 1.5f;
	public GameObject shotPrefab;
	public float reloadSpeed;
    public float range;
    public float shotForce;
    public float fireAngle;
    public bool killOnFire;
	Strikecraft craft;
    RaycastHit2D[] hits = new RaycastHit2D[MAX_TARGETS];
	bool firing;
    LineRenderer lineRenderer;

    public void Init(Strikecraft craft) {
		this.craft = craft;
        lineRenderer = GetComponent<LineRenderer>();
        if (lineRenderer != null) {
            lineRenderer.SetColors(FactionManager.instance.GetFactionColor(craft.faction), FactionManager.instance.GetFactionColor(craft.faction));
            lineRenderer.enabled = false;
        }
	}

	void Update() {
		// firing stays true for the whole cycle, so only one FireAtTarget coroutine runs at a
		// time.
		if (isServer && !firing) {
			if (craft.target != null && Vector3.Distance(craft.target.transform.position, transform.position) < range && 
				(Vector3.Angle(craft.target.transform.position - transform.position, craft.pathfinder.GetForward()) < fireAngle)) {
				StartCoroutine(FireAtTarget(CalculateProbablePosition(craft.target)));
			}
		}
	}

	IEnumerator FireAtTarget(Vector3 firePos) {
		firing = true;
        if (craft.type == CarrierBay.Type.Strikecraft) {
            FireLaserAtTarget(firePos);
        } else {
            // range / shotForce is the seconds a shot moving at shotForce takes to cover range,
            // e.g. 10 / 20 = 0.5.
            GameObject shot = PoolManager.instance.SpawnStrikecraftProjectile(shotPrefab, transform.position, Quaternion.identity, craft.faction, range, range / shotForce);
            var gunDirection = firePos - transform.position;
            // Only x and y are kept, and the direction is scaled to shotForce, so the shot's speed
            // is the same at any target distance.
            Vector2 shotDirection = new Vector2(gunDirection.x, gunDirection.y).normalized * shotForce;
            shot.GetComponent<Rigidbody2D>().velocity = shotDirection;
		}
		if (killOnFire) {
			craft.Die();
		}
        yield return new WaitForSeconds(reloadSpeed);
        firing = false;
	}

	private Vector3 CalculateProbablePosition(GameObject target) {
		// Jitter of up to 0.1 units on each axis; z stays the target's.
		Vector3 offset = new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f));
		return target.transform.position + offset;
	}

    private void FireLaserAtTarget(Vector3 targetPos) {
		// A further random spread of up to 0.5 units per axis around the aimed point; z becomes 0.
		Vector3 offsetPos = new Vector3(Random.Range(targetPos.x - 0.5f, targetPos.x + 0.5f), Random.Range(targetPos.y - 0.5f, targetPos.y + 0.5f));
        int collisions = Physics2D.RaycastNonAlloc(transform.position, offsetPos - transform.position, hits, range, LayerConfig.instance.pointDefenseLayers);
		// The first hit in the buffer that is an enemy IStrikeDamageable takes the damage; other
		// hits before it do not stop the beam.
		for (int i = 0; i < Mathf.Min(collisions, hits.Length); i++) {
			if (hits[i].collider.gameObject.GetComponent<IStrikeDamageable>() != null && hits[i].collider.gameObject.GetComponent<IStrikeDamageable>().GetFaction() != craft.faction) {
				hits[i].collider.gameObject.GetComponent<IStrikeDamageable>().TakeDamage(damage);
				CallRpcShowShot(hits[i].point);
				return;
			}
		}
		// On a miss the beam is drawn to full range along the aimed direction.
		CallRpcShowShot(transform.position + (offsetPos - transform.position).normalized * range);
    }

    [ClientRpc]
    void RpcShowShot(Vector3 endPos) {
        StartCoroutine(ShowLine(endPos));
    }

    /// <summary>
    /// Runs on each client; the line shows for a quarter of reloadSpeed, its start following the
    /// craft every frame while its end stays fixed.
    /// </summary>
    IEnumerator ShowLine(Vector3 targetPos) {
        float timePassed = 0;
        lineRenderer.enabled = true;
        lineRenderer.SetVertexCount(2);
        while (timePassed < reloadSpeed / 4) {
            timePassed += Time.deltaTime;
            lineRenderer.SetPosition(0, transform.position);
            lineRenderer.SetPosition(1, targetPos);
            yield return null;
        }
        lineRenderer.enabled = false;
    }

    #region MLAPI Generated UNetVersion
    private void UNetVersion() {
    }
    /// <summary>
    /// Reads back the end point written by CallRpcShowShot and runs RpcShowShot on the client's
    /// copy of this object.
    /// </summary>
    protected static void InvokeRpcRpcShowShot(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcShowShot called on server.");
        } else
		{
			((StrikecraftWeapon)obj).RpcShowShot(reader.ReadVector3());
		}
    }
    public void CallRpcShowShot(UnityEngine.Vector3 endPos)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcShowShot called on client.");
        }
        else
        {
            // Written in this order: two shorts, the RPC hash, this object's netId, then endPos,
            // the only value InvokeRpcRpcShowShot reads.
            NetworkWriter networkWriter = new NetworkWriter();
            networkWriter.Write((short)0);
            networkWriter.Write((short)2);
            networkWriter.WritePackedUInt32((uint)kRpcRpcShowShot);
            networkWriter.Write(GetComponent<NetworkIdentity>().netId);
            networkWriter.Write(endPos);
            SendRPCInternal(networkWriter, 0, "RpcShowShot");
        }
    }

    static StrikecraftWeapon() {
        // Registers the handler under the same hash CallRpcShowShot writes, so incoming calls
        // reach InvokeRpcRpcShowShot.
        kRpcRpcShowShot = 1415353367;
        NetworkBehaviour.RegisterRpcDelegate(typeof(StrikecraftWeapon), kRpcRpcShowShot, InvokeRpcRpcShowShot);
        NetworkCRC.RegisterBehaviour("StrikecraftWeapon", 1);
    }
    static int kRpcRpcShowShot;

    public override int GetNetworkChannel()
	{
		return 1;
	}
	
    public override float GetNetworkSendInterval()
	{
		return 0.2f;
	}

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		return false;
	}
		
    public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
	}
    #endregion
}
