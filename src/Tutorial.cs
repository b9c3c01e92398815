using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Networking;

/// <summary>
/// Leads the player through a fixed tutorial sequence and plays a success sound and sends "/run" as
/// chat when a step passes.
/// </summary>
public class Tutorial : MonoBehaviour
{
    TMP_Text tutorialText;

    private Player player;
    [SerializeField]
    private TMP_Text playerReserveAmmo;
    private float timer;
    private float startTime;
    private const float MAX_TIME = 1f;

    private float cachedStartingAmmo;


    /// <summary>
    /// Awake runs before OnEnable, so tutorialText is already set here; the player is taken here, as
    /// it is made after the interface wakes. Re-enabling the object restarts the sequence from the first step.
    /// </summary>
    private void OnEnable()
    {
        player = Player.Instance;
        StartCoroutine(TutorialConditoner());
    }
    void Awake()
    {
        player = Player.Instance;
        tutorialText = GetComponent<TMP_Text>();
    }

    void Start()
    {

    }


    void Update()
    {

    }

    /// <summary>
    /// Steps run in this fixed order. Each timed step waits until its action is done at least
    /// MAX_TIME (1 s) after setting startTime, while the ammo step waits for a purchase instead.
    /// </summary>
    IEnumerator TutorialConditoner()
    {
        //wait to run a a little
        yield return StartCoroutine(RunCheck());
        //wait to aim
        yield return StartCoroutine(AimCheck());
        //wait to press i
        yield return StartCoroutine(InventoryCheck());
        yield return StartCoroutine(AmmoCheck());
        yield return StartCoroutine(KillEnemyCheck());
        yield return StartCoroutine(GrenadeCheck());
        TutorialCompleted();
    }

    private IEnumerator RunCheck()
    {
        startTime = Time.time;
        yield return new WaitUntil(() => startTime + MAX_TIME < Time.time && player.GetInputHandler().GetMovementData().RunClicked);
        CheckCompletionTimer();
    }


    //aim the gun
    private IEnumerator AimCheck()
    {
        startTime = Time.time;
        yield return new WaitUntil(() => startTime + MAX_TIME < Time.time && player.IsAiming);
        CheckCompletionTimer();
    }

    private IEnumerator InventoryCheck()
    {
        startTime = Time.time;
        yield return new WaitUntil(() => startTime + MAX_TIME < Time.time && UIManager.Instance.Inventory.activeInHierarchy);
        CheckCompletionTimer();
    }
    //buy ammo 
    private IEnumerator AmmoCheck()
    {
        startTime = Time.time;
        // int.Parse throws FormatException if the reserve-ammo text is not a plain integer.
        int startingAmmo = int.Parse(playerReserveAmmo.text);
        cachedStartingAmmo = startingAmmo;
        // Completes only when reserve ammo rises above its starting value. Spending ammo never
        // satisfies it.
        yield return new WaitUntil(() => (int.Parse(playerReserveAmmo.text) > startingAmmo));
        //check if the reserve ammo changed
    }

    private IEnumerator KillEnemyCheck()
    {
        startTime = Time.time;
        yield return new WaitUntil(() => startTime + MAX_TIME < Time.time);
        CheckCompletionTimer();
    }

    private IEnumerator GrenadeCheck()
    {
        yield return new WaitUntil(() => player.GetWeaponData()?.SOName == "13");
        AudioManager.Instance.playSound("Success", 1f);
        PacketManager.sendChatMessage("/run");
    }

    private void TutorialCompleted()
    {
        AudioManager.Instance.playSound("success", 1f);
    }

    /// <summary>
    /// Passes only when more than MAX_TIME has elapsed since the current step set startTime.
    /// </summary>
    private void CheckCompletionTimer()
    {
        if (startTime + MAX_TIME < Time.time)
        {
            AudioManager.Instance.playSound("Success", 1f);
            PacketManager.sendChatMessage("/run");
        }
    }

    private void OnDisable()
    {
        // Clears the tutorial text so it is not left on screen while disabled.
        tutorialText.SetText("", true);
    }

}
