/*
 * A lobby character whose name and job plates turn every frame along the line from the player's
 * camera. Public handlers flip the Idle1 and Idle2 animator bools to switch between idle states.
 * The blacksmith variant also fires sparks and plays a random hammer clip on each hit.
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;

public class LobbyNPC : MonoBehaviour
{
    [SerializeField] private TextMeshPro nameplate;
    [SerializeField] private TextMeshPro jobPlate;
    [SerializeField] private string npcName;
    [SerializeField] private string npcJob;
    private Animator anim;


    /// <summary>
    /// NaughtyAttributes shows these three fields in the inspector only when isBlacksmith is
    /// ticked.
    /// </summary>
    [ShowIf("isBlacksmith"), SerializeField] private AudioSource source;
    [ShowIf("isBlacksmith"), SerializeField] private AudioClip[] hitClips;
    [ShowIf("isBlacksmith"), SerializeField] private ParticleSystem hitSparks;
    [SerializeField] private bool isBlacksmith;

    void Start()
    {
        nameplate.text = npcName;
        jobPlate.text = npcJob;
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        nameplate.transform.rotation =
            Quaternion.LookRotation((nameplate.transform.position - Player.Instance.GetPlayerFirstPersonCameraPosition())
                .normalized);
        jobPlate.transform.rotation =
            Quaternion.LookRotation((jobPlate.transform.position - Player.Instance.GetPlayerFirstPersonCameraPosition())
                .normalized);
    }

    public void OnEndStandPose()
    {
        // Random.Range with ints excludes the upper bound, so this yields 0 or 1 and picks either
        // idle with equal chance.
        int rngIdleVar = Random.Range(0, 2);

        anim.SetBool("Idle1", rngIdleVar == 0);
        anim.SetBool("Idle2", rngIdleVar != 0);
    }

    public void BlackSmithHammerHit()
    {
        hitSparks.Play();
        // The upper bound is exclusive, so every index is valid, but hitClips must not be empty.
        int rngClip = Random.Range(0, hitClips.Length);
        source.PlayOneShot(hitClips[rngClip]);
    }
    public void OnEndIdle1Pose()
    {
        int rngIdleVar = Random.Range(0, 2);
        
        // The end of Idle1 always leads to Idle2 and the end of Idle2 always leads to Idle1, so
        // after the first pick the two idles alternate.
        anim.SetBool("Idle1", false);
        anim.SetBool("Idle2", true);
    }

    public void OnEndIdle2Pose()
    {
        anim.SetBool("Idle1", true);
        anim.SetBool("Idle2", false);
    }
}
