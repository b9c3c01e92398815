/*
 * Moves a lobby target dummy back and forth along its local x axis and plays its hit reactions.
 * Other code sets hitHead or hitBody, and the next Update fires the matching animator trigger and
 * a pitch-varied sound, then clears the flag. Several hits of one kind within a frame therefore
 * produce only one reaction.
 */
using UnityEngine;

public class LobbyDummyController : MonoBehaviour
{
    [SerializeField] private float speed;
    private bool movingLeft;

    [System.NonSerialized]
    public bool hitBody = false;
    [System.NonSerialized]
    public bool hitHead = false;

    private AudioSource dummySource;
    private AudioClip bodyShotSound;
    private AudioClip headShotSound;
    private Animator anim;

    private void Awake()
    {
        anim = transform.GetChild(0).GetComponent<Animator>();
        dummySource = GetComponent<AudioSource>();

        bodyShotSound = OnDemandLoader.Load<AudioClip>("Music/Sounds/dummyBodyHit");
        headShotSound = OnDemandLoader.Load<AudioClip>("Music/Sounds/dummyHeadHit");
    }
    private void Start()
    {
        movingLeft = true;
    }
    private void Update()
    {
        if (movingLeft)
        {
            transform.Translate(Vector3.left * speed * Time.deltaTime);

            // Bounds are checked after moving, so x can pass -4.72 or 18 by up to one frame's step
            // before the direction flips.
            if (transform.localPosition.x <= -4.72f)
            {
                movingLeft = false;
            }
        }
        else
        {
            transform.Translate(Vector3.right * speed * Time.deltaTime);

            if (transform.localPosition.x >= 18f)
            {
                movingLeft = true;
            }
        }
        // Head and body flags are handled independently, so both reactions can play in the same
        // frame.
        if (hitHead)
        {
            anim.SetTrigger("headShot");
            RandomizedPitch(headShotSound);
            hitHead = false;
        }
        if (hitBody)
        {
            anim.SetTrigger("bodyShot");
            RandomizedPitch(bodyShotSound);
            hitBody = false;
        }
    }
    private void RandomizedPitch(AudioClip clip)
    {
        // PlayOneShot lets clips overlap, and this pitch stays on the source until the next hit.
        dummySource.pitch = Random.Range(0.85f, 1.15f);
        dummySource.PlayOneShot(clip);
    }
}
