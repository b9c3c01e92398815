/*
 * Moves the weapon's local position to give it sway, a lag while airborne and a dip on landing.
 * Each frame SwayWeapon eases the weapon toward an offset opposite SwayX and SwayY, which are
 * never written here, or back to its start when aiming. While the player is airborne, Update
 * shifts the weapon against vertical velocity. It also records the current and previous weapon by
 * baseID, so that when a thrown weapon has baseID 23, the previous weapon's inventory slot is
 * found and sent in a click packet.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

public class WeaponSway : MonoBehaviour
{
    [SerializeField] private FirstPersonController playerController;

    [SerializeField] private float amount;
    [SerializeField] private float maxAmount;
    [SerializeField] private float smoothAmount;

    Vector3 refVelocity;
    const string MouseX = "Look X";
    const string MouseY = "Look Y";

    [NonSerialized]
    public float SwayX = 0;
    [NonSerialized]
    public float SwayY = 0;

    /// <summary>
    /// Rest position captured in Start; every sway target is an offset from it.
    /// </summary>
    private Vector3 initialPosition;
    private bool isAirborne = false;
    private float refYVelocity;

    [SerializeField]
    private List<ThrowableController> ThrowableControllers;

    Weapon _last, _current;

    bool _isGrenade;

    private void Start()
    {
        initialPosition = transform.localPosition;

        playerController.OnLandEvent.AddListener(OnLanded);
        playerController.OnJumpEvent.AddListener(OnJump);

        foreach (ThrowableController throwableController in ThrowableControllers)
        {
            throwableController.OnThrow += Throw;
        }
    }

    private void Update()
    {
        SwayWeapon();

        if (isAirborne)
        {
            float max = Player.Instance.IsAiming ? 0.025f : 0.12f;
            // Vertical velocity is clamped to ±0.12, or ±0.025 when aiming, then negated below, so
            // rising at 5 units/s moves the weapon down by 0.12.
            float targetYPos = Mathf.Clamp(playerController.m_characterController.velocity.y, -max, max);

            float smoothPos = Mathf.SmoothDamp(transform.localPosition.y, -targetYPos, ref refYVelocity, 0.355f);
            transform.localPosition = new Vector3(transform.localPosition.x, smoothPos, transform.localPosition.z);
        }
    }

    void SwayWeapon()
    {
        if (Player.Instance.IsAiming is false)
        {
            if (Player.Instance.updatePlayer)
            {
                Weapon weaponData = Player.Instance.GetWeaponData();

                if (weaponData != null)
                {
                    if(weaponData.baseID == 23) _isGrenade = true;

                    if (_current == null)
                    {
                        _current = weaponData;
                    }
                    else if (_current.baseID != weaponData.baseID)
                    {
                        // Example: holding baseID 5 and then switching to 23 leaves _last = 5 and
                        // _current = 23.
                        _last = _current;
                        _current = weaponData;
                    }
                }

                // Pistols sway at most half as far; a null weapon makes the comparison false and
                // keeps the full maxAmount.
                float maxSway = weaponData?.weaponType == Weapon.WEAPON_TYPE.PISTOL ? maxAmount / 2 : maxAmount;

                float moveX = -SwayX * amount;
                float moveY = -SwayY * amount;

                moveX = Mathf.Clamp(moveX, -maxSway, maxSway);
                moveY = Mathf.Clamp(moveY, -maxSway, maxSway);

                Vector3 targetPos = new Vector3(moveX, moveY, 0);

                // Lerping by deltaTime * smoothAmount each frame approaches the target
                // exponentially rather than reaching it in fixed time.
                transform.localPosition = Vector3.Lerp(transform.localPosition, targetPos + initialPosition, Time.deltaTime * smoothAmount);
            }
            else
            {
                // While updatePlayer is false, _current is replaced without moving the old weapon
                // into _last.
                _current = Player.Instance.GetWeaponData();
            }
        }
        else
        {
            transform.localPosition = Vector3.Lerp(transform.localPosition, initialPosition, Time.deltaTime * smoothAmount);
        }
    }

    void OnJump() => isAirborne = true;

    /// <summary>
    /// async void lets this serve as an OnThrow handler while it awaits the inventory scan.
    /// </summary>
    async void Throw(Weapon weapon)
    {
        if (weapon == null) return;

        if (weapon.baseID == 23)
        {
            int index = await FindLastWeaponInInventory();

            if (index != -1)
            {
                PacketManager.sendClickItem(InventoryManager.Instance.inventoryItems[index], index);
            }

        }
    }


    /// <summary>
    /// Returns the first inventory slot whose item id equals _last.baseID, or -1, waiting 2 ms
    /// after each slot that doesn't match.
    /// </summary>
    private async Task<int> FindLastWeaponInInventory()
    {
        if (_last == null) return -1;

        for (int i = 0; i < InventoryManager.Instance.inventoryItems.Length; i++)
        {
            if (ItemDef.GetInstance().getItemID(InventoryManager.Instance.inventoryItems[i]) == _last.baseID)
            {
                return i;         
            }

            await Task.Delay(2);
        }
        return -1;
    }

    void OnLanded()
    {
        isAirborne = false;

        float dipY = Player.Instance.IsAiming ? -0.001f : -0.05f;
        float dipDuration = Player.Instance.IsAiming ? 0.1f : 0.125f;
        float returnDuration = Player.Instance.IsAiming ? 0.1f : 0.2f;
        Sequence sequence = DOTween.Sequence();
        // Dips to local y -0.05 over 0.125 s, or to -0.001 over 0.1 s when aiming, then eases back
        // to y 0.
        sequence.Append(transform.DOLocalMoveY(dipY, dipDuration).SetEase(Ease.InSine));
        sequence.Append(transform.DOLocalMoveY(0, returnDuration).SetEase(Ease.OutSine));
    }
}
