/*
 * Plays the LMG_BulletMovement animator state on each frame the player's hasFiredWeapon flag is
 * set.
 */
using UnityEngine;

public class LMG_Bullets : MonoBehaviour
{
    private Animator anim;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        if (Player.Instance.hasFiredWeapon)
        {
            anim.Play("LMG_BulletMovement");
        }
    }
}
