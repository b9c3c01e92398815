using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// Plays a pop-up animation whenever the text of the wave label changes, whoever changed it.
/// </summary>
public class WaveText : MonoBehaviour
{
    [SerializeField] private GameObject seperator;
    [SerializeField] private TMP_Text waveText;
    [SerializeField] private TMP_Text waveHeading;
    [SerializeField] private CanvasGroup textGroup;

    private UnityEvent OnTextChangedEvent = new UnityEvent();

    private string cachedMessage = "";

    private Sequence wavePopUp;

    private void Awake()
    {
        textGroup.alpha = 0;
        waveText.text = "";
        seperator.SetActive(false);
    }

    private void Start()
    {
        OnTextChangedEvent.AddListener(OnTextChanged);
    }

    /// <summary>
    /// The text is polled each frame rather than hooked, so any assignment to the label from
    /// outside retriggers the animation. Setting the same text again does not replay it.
    /// </summary>
    private void Update()
    {
        if(cachedMessage != waveText.text)
        {
            cachedMessage = waveText.text;
            OnTextChangedEvent?.Invoke();
        }
    }

    public TMP_Text GetWaveText()
    {
        return waveText;
    }

    public TMP_Text GetWaveHeading() 
    {
        return waveHeading;
    }

    public void ResetWaveText()
    {
        textGroup.alpha = 0;
        seperator.SetActive(false);
        // The cleared text is cached too, so the next frame does not take it for a change.
        waveText.text = "";
        cachedMessage = "";
        waveHeading.text = "";
    }

    /// <summary>
    /// Total run is about 4.3 seconds: 0.15 grow and fade in, 0.5 shake, 3.5 hold, 0.15 shrink. A
    /// new change stops the sequence still running before it starts its own.
    /// </summary>
    private void OnTextChanged()
    {
        seperator.SetActive(true);
        textGroup.alpha = 0;
        transform.localScale = new Vector3(1, 0, 1);

        wavePopUp?.Kill();
        wavePopUp = DOTween.Sequence();
        wavePopUp.Append(transform.DOScaleY(1, .15f))
                 .Join(textGroup.DOFade(1, .15f).SetEase(Ease.InSine))
                 .Append(transform.DOShakePosition(.5f, 15, 40, 90, false))
                 .AppendInterval(3.5f)
                 .Append(transform.DOScaleY(0, .15f))
                 .Join(textGroup.DOFade(0, .1f).SetEase(Ease.OutSine));

    }
}
