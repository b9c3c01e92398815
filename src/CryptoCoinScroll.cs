/*
 * A coin picker panel: clicking one of three buttons records the chosen coin index, sets the
 * heading text and swaps the icon sprite. It then tweens the chosen button to full scale and
 * opacity while shrinking the other two to half scale and half alpha. All three click handlers
 * share ScaleObjects, which runs DOTween scale and fade tweens on each button's Image.
 */
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class CryptoCoinScroll : MonoBehaviour
{
    [SerializeField] private TMP_Text headingText;
    [Space, SerializeField] private Button priralixCoinButton;
    [SerializeField] private Button bitCoinButton;
    [SerializeField] private Button liteCoinButton;
    [Space, SerializeField] private Button returnButton;
    [Space, SerializeField] private Image currencyIcon;
    
    [SerializeField] private Sprite priralixCurrencySprite;
    [SerializeField] private Sprite bitCoinCurrencySprite;
    [SerializeField] private Sprite liteCoinCurrencySprite;

    /// <summary>
    /// Tracks which coin is shown; every click handler overwrites it, and Awake starts it at 1
    /// through the Priralix handler.
    /// </summary>
    private int coinIndex = 0; // 0 = LiteCoin, 1 = Priralix, 2 = BitCoin
    
    private void Awake()
    {
        // Runs before the listeners are added so the panel opens showing Priralix, with the other two
        // buttons already shrunk and faded.
        OnClickedPriralixButton();
        priralixCoinButton.onClick.AddListener(OnClickedPriralixButton);
        bitCoinButton.onClick.AddListener(OnClickedBitCoinButton);
        liteCoinButton.onClick.AddListener(OnClickedLiteCoinButton);
    }

    private void OnClickedLiteCoinButton()
    {
        coinIndex = 0;
        headingText.text = "Litecoin";
        currencyIcon.sprite = liteCoinCurrencySprite;
        
        ScaleObjects(priralixCoinButton.gameObject, unFocusedScale, .15f);
        ScaleObjects(bitCoinButton.gameObject, unFocusedScale, .15f);
        // The three tweens start in the same frame and run at the same time, so call order does
        // not matter; only the durations differ between handlers.
        ScaleObjects(liteCoinButton.gameObject, Vector3.one, .25f, true );
    }

    private void OnClickedPriralixButton()
    {
        coinIndex = 1;
        headingText.text = "Priralix";
        currencyIcon.sprite = priralixCurrencySprite;

        ScaleObjects(priralixCoinButton.gameObject, Vector3.one, .25f, true);
        ScaleObjects(bitCoinButton.gameObject, unFocusedScale, .15f);
        ScaleObjects(liteCoinButton.gameObject, unFocusedScale, .25f );
    }

    private void OnClickedBitCoinButton()
    {
        coinIndex = 2;
        headingText.text = "Bitcoin";
        currencyIcon.sprite = bitCoinCurrencySprite;
        
        ScaleObjects(priralixCoinButton.gameObject, unFocusedScale, .25f);
        ScaleObjects(bitCoinButton.gameObject, Vector3.one, .15f, true);
        ScaleObjects(liteCoinButton.gameObject, unFocusedScale, .25f );
    }

    /// <summary>
    /// Evaluates to (0.5, 0.5, 0.5); as a field initializer it is set before Awake, so the first
    /// handler call in Awake already uses it.
    /// </summary>
    Vector3 unFocusedScale = Vector3.one / 2f;
    
    /// <summary>
    /// The scale tween lasts completeTime and the fade lasts half of it, e.g. .25f gives a 0.125 s
    /// fade. easeIn true fades to alpha 1 for the focused button, and false fades to 0.5. The
    /// object needs an Image component for the fade.
    /// </summary>
    void ScaleObjects(GameObject objectToAffect, Vector3 scale, float completeTime, bool easeIn = false)
    {
        float transparency = easeIn ? 1f : 0.5f;
        objectToAffect.transform.DOScale(scale, completeTime).SetEase(Ease.OutSine);
        objectToAffect.GetComponent<Image>().DOFade(transparency, completeTime / 2).SetEase(Ease.OutSine);
    }

    void RequestCryptoWalletDataPacket()
    {
        
    }
}
