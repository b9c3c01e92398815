/*
 * Drives a held throwable weapon. The GameObject's numeric name selects its Weapon config and
 * projectile prefab. Enabling the object starts the equip and blocks throwing for equipDuration
 * seconds, and each frame the fire key can start the throw animation. Throw spawns the projectile
 * at the holder, raises OnThrow and sends the direction to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ThrowableController : MonoBehaviour
{
	private Animator anim;
	private Weapon throwable;
	private Camera playerCamera;
	private bool canThrow;
	[SerializeField] Transform throwableHolder;
	Vector3 grenadeScale = new Vector3(1.5f, 1.5f, 1.5f);
	GameObject throwablePrefab;
	private float refAimVelocity;
	internal event Action<Weapon> OnThrow;
	private void Awake()
	{
		// int.Parse throws if the object's name is not a whole number. For example, an object
		// named "12" loads config/12.
		throwable = OnDemandLoader.Load<Weapon>("config/" + int.Parse(gameObject.name));
		throwablePrefab = OnDemandLoader.Load<GameObject>("projectiles/" + throwable.projectile);
		playerCamera = Player.Instance.transform.Find("FirstPersonCamera_Holder").GetComponentInChildren<Camera>();
		anim = GetComponent<Animator>();

	}

	private void OnEnable()
	{
		StartCoroutine(CanThrow());
		StartCoroutine(Player.Instance.EquipWeaponCoroutine(throwable, anim));
		Player.Instance.GetInputHandler().AimKeyPressed = false;
		Player.Instance.GetInputHandler().ToggleAiming = false;
	}
	void Update()
	{
		// Eases the field of view toward 60 with a 0.1 s smoothing time on every frame, whether or
		// not player updates are on.
		playerCamera.fieldOfView = Mathf.SmoothDamp(playerCamera.fieldOfView, 60f, ref refAimVelocity, 0.1f);

		if (Player.Instance.updatePlayer)
		{
			if (canThrow && Player.Instance.GetInputHandler().FireKeyPressed)
				anim.SetBool("ThrowGrenade", true);

			RunState();
		}

		CrosshairManager.Instance.SetDynamicCrossHair(0, 0, 0, 0, Player.Instance, WeaponCrosshairType.No_Reticle);
	}

	void RunState()
	{
		anim.SetBool("Run", Player.Instance.CanPlayRunningEvents());
	}

	IEnumerator CanThrow()
	{
		// Throwing stays blocked until equipDuration has passed. With 0.5, fire presses in the
		// first half second do nothing.
		canThrow = false;
		yield return new WaitForSeconds(throwable.equipDuration);
		canThrow = true;
	}
	public void Throw()
	{
		GameObject projectile = Instantiate(throwablePrefab,
											throwableHolder.position,
											Quaternion.identity);

		var projectileAttributes = projectile.GetComponent<Projectile>();
		projectile.transform.localScale = grenadeScale;
		projectileAttributes.rotatable = true;
		projectileAttributes.ownedByMainPlayer = true;
		// The projectile direction and the three values sent to the server both come from this
		// object's forward axis at the moment of the call.
		projectileAttributes.direction = transform.forward;

		OnThrow?.Invoke(throwable);

		PacketManager.sendThrowItem(transform.forward.x, transform.forward.y, transform.forward.z);
	}
}
