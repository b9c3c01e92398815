using UnityEngine;

/// <summary>
/// Plays the bow's own fire animation; WeaponController calls FireBow with each shot.
/// </summary>
public class CrossbowAnimation : MonoBehaviour
{
    private static readonly int FIRE = Animator.StringToHash("Fire");

    private Animator anim;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public void FireBow()
    {
        // A bow model without an Animator fires with no animation.
        if (anim != null)
            anim.SetTrigger(FIRE);
    }
}
