/*
 * One row in the exchange buy or sell list, filled by WeaponExchangeController through SetData.
 * Its type decides what selecting it does. A BUY row passes its listing to the controller's
 * BuyListing panel, a SELL row hands its item to the controller's delist button, and a NONE row
 * ignores all input. Mouse hover and clicks, and gamepad select and deselect, both show or hide
 * the shared weapon stats panel and trigger the same selection.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExchangeElement : Selectable, IPointerClickHandler
{
    [SerializeField] private TMP_Text itemLevelText;
    [SerializeField] private TMP_Text itemNameText;
    [SerializeField] private TMP_Text costText;
    [SerializeField] private Image itemImage;
    [SerializeField] private TMP_Text itemAmountText;
    [SerializeField] private TMP_Text soldByText;
    public ExchangeElementType ExchangeType;
    [SerializeField] private Image SelectionOutline;

    private WeaponStatsManager statsManager;

    private int itemID;
    private string itemLevel;
    private string itemName;
    private int itemAmount;
    private int itemCost;
    private string sellerName;

    protected override void Awake()
    {
        base.Awake();
        // Rows start non-interactable, so gamepad navigation skips them until SetData gives them a
        // BUY or SELL type.
        interactable = false;
    }

    protected override void Start()
    {
        base.Start();
        // ShowWeaponStats and HideWeaponStats use this reference, so a hover before Start would
        // find it null.
        statsManager = UIManager.Instance.WeaponStatsManager;
    }

    public void SetData(ExchangeElementType type, int itemID, string itemLevel, string itemName, int cost, int itemAmount, string soldByName = "")
    {
        ExchangeType = type;
        itemLevelText.text = itemLevel;
        itemNameText.text = itemName;
        costText.text = cost.ToString();
        itemAmountText.text = "x" + itemAmount;
        // SELL rows list the player's own items, so they show no seller.
        soldByText.text = ExchangeType == ExchangeElementType.BUY ? "Sold By: " + soldByName : "Your Item";
        itemImage.sprite = UIManager.Instance.RenderItem(itemID);
        this.itemID = itemID;
        this.itemLevel = itemLevel;
        this.itemName = itemName;
        this.itemAmount = itemAmount;
        itemCost = cost;
        sellerName = soldByName;
        if(ExchangeType!=ExchangeElementType.NONE)
              interactable = true;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (ExchangeType == ExchangeElementType.NONE)
            return;

        HandleSelection();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (ExchangeType == ExchangeElementType.NONE)
            return;

        ShowWeaponStats();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (ExchangeType == ExchangeElementType.NONE)
            return;

        HideWeaponStats();
    }

    public override void OnSelect(BaseEventData data)
    {
        base.OnSelect(data);
        if (ExchangeType == ExchangeElementType.NONE)
            return;

        // Only gamepad selection acts here; mouse users get the same effects from the pointer
        // handlers.
        if (!Player.Instance.GetInputHandler().UsingGamePad)
            return;

        ShowWeaponStats();
        HandleSelection();

    }

    public override void OnDeselect(BaseEventData data)
    {
        base.OnDeselect(data);
        if (ExchangeType == ExchangeElementType.NONE)
            return;

        if (!Player.Instance.GetInputHandler().UsingGamePad)
            return;

        HideWeaponStats();
        HandleSelection();

    }

    private void ShowWeaponStats()
    {
        // Both fades take 0.15 seconds, and the stats data is set right away while the panel fades
        // in.
        statsManager.GetCanvasGroup().DOFade(1, .15f);
        statsManager.SetWeaponStatData(OpenWeaponStatType.Exchange, itemID);
    }

    private void HideWeaponStats()
    {
        statsManager.GetCanvasGroup().DOFade(0, .15f);
    }

    private void HandleSelection()
    {
        WeaponExchangeController controller = UIManager.Instance.WeaponExchangeController;
        if (ExchangeType == ExchangeElementType.BUY)
        {
            controller.BuyListing.SetData(itemID, itemLevel, itemName, itemCost, itemAmount, sellerName);
            return;
        }
        else if (ExchangeType == ExchangeElementType.SELL)
        {
            // SetDelistItemData also hides the center container that BuyListing.SetData shows, so
            // a sell row closes the buy panel.
            controller.SetDelistItemData(itemID, itemAmount, itemCost, itemName);
        }
    }
}
