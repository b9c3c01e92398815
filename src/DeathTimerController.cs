/*
 * Runs a countdown from 10 seconds each time the object is enabled, showing the remaining share in
 * a fill image and whole seconds in text. At zero it moves its first child up to its own parent,
 * shows that child and disables itself.
 */
using System;
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class DeathTimerController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one reached.
    /// </summary>
    public static DeathTimerController Instance;

    float startTime = 10f;

    [SerializeField] Image fillImage;

    GameObject spectatedPlayerUIContainer;

    float currentTime;

    [SerializeField] TextMeshProUGUI timerText;

    [NonSerialized] public bool hasRecentlyDied;
    private void Awake()
    {
        Instance = this;
        Init();
    }

    void Init()
    {
        spectatedPlayerUIContainer = transform.GetChild(0).gameObject;
    }

    private void OnEnable()
    {
        currentTime = startTime;
    }

    private void Update()
    {
        if(currentTime > 0)
        {
            // Stays true after the countdown ends.
            hasRecentlyDied = true;
            currentTime -= Time.deltaTime;
            // For example, 7.6 seconds left gives a fill of 0.76 and the text "7".
            fillImage.fillAmount = currentTime / startTime;

            if(timerText != null)
                timerText.text = ((int)currentTime).ToString();
        }
        else
        {
            ResetDeathTimer();
        }
    }

    void ResetDeathTimer()
    {
        // Moved up beside the timer first, so it is not hidden with it.
        spectatedPlayerUIContainer.transform.SetParent(transform.parent, false);
        spectatedPlayerUIContainer.SetActive(true);
        gameObject.SetActive(false);
    }
}
