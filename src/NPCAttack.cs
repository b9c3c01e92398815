/*
 * Deals contact damage to the local player. At most every 0.1 seconds, a living NPC within 2 units
 * horizontally flashes the screen, plays a hit sound and sends an attack packet. It then waits a
 * 1-second cooldown before it can attack again.
 */
using System.Linq;
using UnityEngine;

public class NPCAttack : MonoBehaviour
{
    private float ATTACK_DISTANCE = 2;
    
    public float lastAttackTime;
    public float lastUpdateTime;

    private NPC npc;
    public void Start()
    {
        // get component from this same object
        npc = GetComponent<NPC>();
    }

    public void Update()
    {
        if (npc.isDead)
            return;
        // check every 100ms
        if (Time.time - lastUpdateTime < 0.1f)
            return;
        
        // 1s between attacks.
        if (Time.time - lastAttackTime < 1f)
            return;

        // lastUpdateTime only advances once the cooldown has passed, so the 0.1 s throttle
        // restarts after that point.
        if (!Player.Instance.IsAlive())
            return;
        
        Vector3 targetPosition = Player.Instance.transform.position;
        // Distance is measured on x and z only, so a height difference from the terrain never
        // prevents a hit.
        if (Vector2.Distance(new Vector2(targetPosition.x, targetPosition.z), 
                new Vector2(transform.position.x, transform.position.z)) 
            < ATTACK_DISTANCE)
        {
            UIManager.Instance.showInterface("ScreenFlash");
            AudioManager.Instance.playSound("player_hit", 1f);
            PacketManager.sendNPCAttack(14);
            lastAttackTime = Time.time;
        }

        lastUpdateTime = Time.time;
    }
}
