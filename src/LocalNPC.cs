/*
 * Chases the player with a NavMeshAgent whose position updates are off, so FixedUpdate moves the
 * NPC itself while it is farther than two units away. Start adds the agent and caches the
 * animator, so it must run before FixedUpdate. Within two units, a kick plays at most every four
 * seconds, and bitePlayer slows the player and may send an attack packet.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class LocalNPC
{

    public NPC n;
    NavMeshAgent agent;

    float lastBiteTime = 0;
    float lastUpdateTime = 0;
    bool attacking = false;
    private Vector2 smoothDeltaPosition = Vector2.zero;
    private Vector2 velocity = Vector2.zero;
    public LocalNPC(NPC n)
    {
        this.n = n;
    }
    public void Start()
    {
        agent = n.gameObject.AddComponent<NavMeshAgent>();
        n.animator = n.gameObject.GetComponent<Animator>();
        // With updatePosition off, the agent still advances nextPosition, but the transform only
        // moves where FixedUpdate copies that value.
        agent.updatePosition = false;
        lastBiteTime = Time.time;
        n.forcePositionUpdate = false;
        agent.radius = 1f;
        lastUpdateTime = Time.time;
        agent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;

    }
    public void FixedUpdate()
    {
        
        // Destination refreshes at most every half second, even while attacking or dead.
        if (Time.time - lastUpdateTime > 0.5f)
        {
            agent.destination = Player.Instance.gameObject.transform.position;
            lastUpdateTime = Time.time;
        }
        // While bitePlayer runs, movement and new attacks are skipped.
        if (attacking == true)
        {
            return;
        }

        if(n.isDead)
        {
            agent.updateRotation = false;
            agent.updatePosition = false;
            agent.isStopped = true;
            return;
        }
        if (Player.Instance.IsDead())
        {
            n.animator.SetFloat("Speed", 0);
            agent.speed = 0;
            agent.angularSpeed = 0;
            return;
        }
        if (Vector3.Distance(Player.Instance.transform.position, this.n.gameObject.transform.position) > 2)
        {
            // The step to the agent's next position is split along the NPC's right and forward
            // axes and eased over about 0.15 s. For example, a 0.03 s frame blends 20% toward the
            // new delta.
            var worldDeltaPosition = agent.nextPosition - this.n.transform.position;
            var dx = Vector3.Dot(this.n.transform.right, worldDeltaPosition);
            var dy = Vector3.Dot(this.n.transform.forward, worldDeltaPosition);
            Vector2 deltaPosition = new Vector2(dx, dy);
            var smooth = Mathf.Min(1.0f, Time.deltaTime / 0.15f);
            smoothDeltaPosition = Vector2.Lerp(smoothDeltaPosition, deltaPosition, smooth);

            // The guard skips division by a near-zero frame time, and velocity keeps its last
            // value.
            if (Time.deltaTime > 1e-5f)
                velocity = smoothDeltaPosition / Time.deltaTime;

            bool shouldMove = velocity.magnitude > 0.5f && agent.remainingDistance > agent.radius;
            this.n.transform.position = agent.nextPosition;
            n.animator.SetFloat("Speed", velocity.magnitude);
        }
        else
        {
            n.animator.SetFloat("Speed", 0);
            if (Time.time - lastBiteTime > 4)
            {
                n.animator.Play("Kick_Attack");
                n.StartCoroutine(bitePlayer());
                this.n.transform.position = agent.nextPosition;
                lastBiteTime = Time.time;

            }
        }

    }

    public IEnumerator bitePlayer()
    {
        attacking = true;
        // The player moves at 15% speed for the 1.2 s wind-up. The packet goes only if the NPC is
        // alive and within three units at the end.
        Player.Instance.speedMultiplier = 0.15f;
        yield return new WaitForSeconds(1.2f);
        if (n.isDead == false && Vector3.Distance(agent.gameObject.transform.position, Player.Instance.transform.position) < 3)
        {
            PacketManager.sendNPCAttack(n.type);
        }
        attacking = false;
        Player.Instance.speedMultiplier = 1f;

        yield return null;
    }

    public void setMoveSpeed(float moveSpeed)
    {
        agent.speed = moveSpeed;
    }
}
