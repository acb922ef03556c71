/*
 * Runs one mounted gun on a ship: after Init, a repeating coroutine picks a target through the
 * parent TargetingHandler, and FixedUpdate turns the gun toward it and starts a Shoot coroutine
 * once it is aimed. Shoot spawns the projectiles, waits out any beam, then counts down the
 * recharge time. The shooting flag keeps a second volley from starting during that wait. Targeting
 * and firing only run when Init was given control; the fire-arc drawer exists only when a
 * SelectionHandler sits above it.
 */
using UnityEngine;
using System.Collections;

public class WeaponComponent : ShipComponent, ISaveableComponent {

	public enum Direction
	{
		Front,
		Broadside,
		Carrier
	}	

	public enum TargetRule
	{
		Damaged,
		IgnoreSelf,	
		IgnoreHaste,
		IgnoreFocused
	}

	/// <summary>
	/// Seconds after the last firing frame during which InUse still reports true.
	/// </summary>
	const float MIN_TIME_TILL_IDLE = 0.3f;

	public GameObject gun;
	public Transform pivotPoint;
	public Transform shotPoint;
	public Transform attachPoint;

	public Vector3 gunForward;

	public float fireArc = 45; // this is the angle in one direction

	public Direction direction;

	public Weapon weapon;

	public WeaponSlot weaponSlot;

	public bool targetsEnemy = true;

	public bool usedForRangeCalc = true;

	// Containers
	public float weaponCooldownRate { get; private set; }
	public float weaponSpeedRate { get; private set; }
	public float weaponDamageValue { get; private set; }
	/// <summary>
	/// Set once in Init, so a later change to the global range modifier does not reach weapons that
	/// are already initialized.
	/// </summary>
	public float range { get; private set; } // Calculated range (weaponRange * global range mod)

	// Logic vars
	TargetingHandler targeting;
	public TargetInfo fireTarget { get; private set; }

	FireArc fireArcDrawer;
	public bool shooting { get; private set; }
	bool showingFireArc;

	float lastFired = 0;
	/// <summary>
	/// Multiplier applied to every damage value stored here, both in Init and in SetFireParameters.
	/// </summary>
	float experienceBonus;

	// Equip part onto ship
	// With stats
	public override void Init(int faction, int playerNum, bool hasControl, float experienceBonus)
	{
		this.experienceBonus = experienceBonus;
		gameObject.AddComponent<DisableAllOnMapView>();
		
		base.Init(faction, playerNum, hasControl);

		// Pull in Stats

		targeting = GetComponentInParent<TargetingHandler>();
		// Needs weapon already set, for example through SetWeapon, or this line throws.
		range = ShipConfig.instance.globalRangeMod * weapon.range;

		// Add fire arc drawer if this is owned by the client
		if(GetComponentInParent<SelectionHandler>() != null)
			GetComponentInParent<SelectionHandler>().OnSelect += ToggleFireArcs;

		weaponCooldownRate = 1.0f;
		weaponSpeedRate = 1.0f;
		weaponDamageValue = 1.0f * experienceBonus;

		if(GetComponentInParent<SelectionHandler>() != null)
		{
			// The drawer is parented to this object's parent rather than to the weapon, so it does
			// not turn with the gun.
			GameObject arc = Instantiate(ShipConfig.instance.weaponDrawerPrefab, transform.position, transform.rotation);
			arc.transform.parent = transform.parent;
			fireArcDrawer = arc.GetComponent<FireArc>();
			fireArcDrawer.Init(attachPoint, fireArc, range, gunForward, transform.localRotation.eulerAngles.z, weapon.projectilePrefab.GetComponent<ProjectileController>().GetProjectileType());
			fireArcDrawer.gameObject.SetActive(false);
		}

		// Find target
		if(hasControl)
			StartCoroutine(FindTarget());
	}

	void Update()
	{
		if(fireArcDrawer != null)
		{
			// The arc is only drawn while exactly one object is selected; with several ships
			// selected it stays hidden.
			if(showingFireArc && SelectionManager.instance.selected.Count == 1)
				fireArcDrawer.gameObject.SetActive(true);
			else
				fireArcDrawer.gameObject.SetActive(false);
		}
	}

	void FixedUpdate()
	{
		if(!hasControl || !initialized) return;

		// Fire weapons!
		if(fireTarget != null && fireTarget.HasShot())
		{
			// This is refreshed on every physics step that has a shot available, whether or not
			// the gun is aimed, so InUse also covers time spent turning.
			lastFired = Time.time;
			Vector3 targetDir = (fireTarget.GetTarget() - pivotPoint.position).normalized;

			// Rotation
			bool aimed = true; 
			if(weapon.rotates)
			{
				Quaternion targetRot =  Quaternion.FromToRotation(gunForward.normalized, targetDir);
				gun.transform.rotation = Quaternion.Slerp(gun.transform.rotation, targetRot, Time.deltaTime * 15);
				// Wraps the angle difference into -180..180 before the 10 degree test. For a
				// target at 350 and a gun at 5, 345 + 180 wraps to 165, minus 180 gives -15, so
				// the gun is not yet aimed.
				if(Mathf.Abs(Mathf.Repeat(targetRot.eulerAngles.z - gun.transform.eulerAngles.z + 180, 360) - 180) < 10)
					aimed = true;
				else
					aimed = false;
			}

			if(!shooting && aimed)
				StartCoroutine(Shoot());
		}
	}

	public void SetWeapon(string weaponId)
	{
		weapon = WeaponConfig.instance.GetWeapon(weaponId);
	}

	IEnumerator FindTarget()
	{
		// After the first second, the target is refreshed every weaponRefreshTargetRate seconds
		// for as long as the object lives; it may become null when nothing is found.
		yield return new WaitForSeconds(1); // wait until everything is loaded, in case we don't have to wait for listeners

		while(true)
		{
			fireTarget = targeting.FindBestTarget(this);			

			yield return new WaitForSeconds(ShipConfig.instance.weaponRefreshTargetRate);
		}
	}

	IEnumerator Shoot()
	{
		shooting = true;
		ship.UseWeapon(this);
		GameObject shotFired = FireShots();
		float timePassed = weapon.rechargeRate;

		// Beam weapons hold the volley until beamDuration has passed or the spawned Laser
		// component turns off, and only then start the recharge countdown.
		if(weapon.weaponType == ProjectileController.Type.Laser || weapon.weaponType == ProjectileController.Type.Heal)
		{
			float laserPassed = weapon.beamDuration;
			while(laserPassed > 0 && shotFired.GetComponent<Laser>().enabled)
			{
				laserPassed -= Time.deltaTime;
				yield return null;
			}
		}

		while(timePassed > 0)
		{
			// The cooldown rate speeds up the countdown: a 1 second recharge at rate 2 ends after
			// about 0.5 seconds.
			timePassed -= Time.deltaTime * weaponCooldownRate;
			yield return null;
		}
		shooting = false;
	}

	GameObject FireShots()
	{
		// Only the first projectile is returned, which is the one Shoot watches for beam weapons.
		GameObject bulletResult = FireShot();
		if(weapon.numberOfShots > 1)
		{
			for(int i = 1; i < weapon.numberOfShots; i++)
			{
				FireShot(i, weapon.shotAngles);
			}
		}

		return bulletResult;
	}

	GameObject FireShot(int shotNum = 0, float angle = 0)
	{
		Vector3 shotDir = shotPoint.transform.position - pivotPoint.transform.position;
		GameObject shot = PoolManager.instance.SpawnProjectile(weapon.projectilePrefab, shotPoint.transform.position,
			Quaternion.FromToRotation(Vector3.right, shotDir), faction, this);
		
		// Calculate angle shifted
		if(shot.GetComponent<Bullet>() != null)
		{
			// Spreads extra shots to alternating sides with growing offsets. For angle a, shot 1
			// gets -a, shot 2 gets a, shot 3 gets -2a and shot 4 gets 2a, while shot 0 keeps the
			// barrel direction.
			float angleShifted = shotNum % 2 == 0? angle : -1*angle;
			angleShifted *= Mathf.Ceil(shotNum / 2.0f);
			if(shotNum > 0)
				shotDir = Quaternion.Euler(0, 0, angleShifted) * shotDir;
			// Only Bullet projectiles get a velocity here; others keep whatever the pool spawn
			// gives them.
			Vector2 vel = new Vector2(shotDir.x, shotDir.y).normalized * (weapon.shotForce * weaponSpeedRate * ShipConfig.instance.globalBulletSpeedMod);
			shot.GetComponent<Rigidbody2D>().velocity = vel;
		}

		return shot;
	}

	public void SetFireParameters(float weaponCooldownRate, float weaponSpeedRate, float weaponDamageValue)
	{
		this.weaponCooldownRate = weaponCooldownRate;
		this.weaponSpeedRate = weaponSpeedRate;
		this.weaponDamageValue = weaponDamageValue * experienceBonus;
	}

	public float DetermineFireAngle(Vector3 targetPos)
	{
		Vector3 delta = targetPos - pivotPoint.position;
		if(weapon.rotates)
			return Vector3.Angle(delta, pivotPoint.position - attachPoint.position);
		else
			return Vector3.Angle(delta, shotPoint.position - pivotPoint.position);
	}

	public Vector3 GetFireDirection()
	{
		return (shotPoint.position - pivotPoint.position).normalized;
	}

	public void ToggleFireArcs(bool toggle)
	{
		showingFireArc = toggle;
	}

	public GameObject GetFireTarget()
	{
		return fireTarget != null ? fireTarget.GetTargetObject() : null;
	}

	public float GetRotation()
	{
		return gun.transform.localRotation.eulerAngles.z;
	}
	public void SetRotation(float rot)
	{
		gun.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rot));
	}

	public bool InUse()
	{
		// True for 0.3 seconds after the last frame in which a shot was available.
		return Time.time - lastFired < MIN_TIME_TILL_IDLE;
	}

	public override ShipComponent.Type GetComponentType()
	{
		return ShipComponent.Type.Weapon;
	}

	public override string GetDisplayName()
	{
		return weapon.weaponName;
	}

	public WeaponSlot GetWeaponSlot()
	{
		return weaponSlot;
	}
}
