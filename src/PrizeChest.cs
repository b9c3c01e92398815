/*
 * Plays the prize chest reveal. The lid tilts open, a glow and an item sprite grow in, and the
 * sprite cycles through 40 item textures while slowing down, with confetti on the last one. After
 * 5 s, Start runs again to hide everything and close the lid. openChest(int[]) stores the order
 * and starts the coroutine.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class PrizeChest : MonoBehaviour
{
    public GameObject glowSpot;
    public GameObject confetti;
    public GameObject itemSprite;
    public GameObject chestLid;

    /// <summary>
    /// Must hold at least 40 entries, and the caller's array replaces this one by reference.
    /// </summary>
    private int[] itemOrder = new int[40];
    public static PrizeChest Instance { get; private set; }

    public void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        glowSpot.transform.localScale = new Vector3(0f, 0f, 0f);
        glowSpot.SetActive(false);
        confetti.SetActive(false);
        itemSprite.transform.localScale = Vector3.zero;
        itemSprite.SetActive(false);
        chestLid.transform.DORotate(new Vector3(0, 0), 1f, RotateMode.Fast);
    }

    private void setItemOrder(int[] itemOrder)
    {
        this.itemOrder = itemOrder;
    }

    public void openChest(int[] itemOrder)
    {
        setItemOrder(itemOrder);
        StartCoroutine(openChest());
    }

    public IEnumerator openChest()
    {
        chestLid.transform.DORotate(new Vector3(-50, 0), 1f, RotateMode.Fast);
        yield return new WaitForSeconds(0.5f);
        glowSpot.SetActive(true);
        glowSpot.transform.DOScale(new Vector3(1f, 1f, 1f), 0.7f);
        itemSprite.SetActive(true);
        itemSprite.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.7f);
        float waitTime = 0.1f;
        for (int i = 0; i < 40; i++)
        {
            int itemID = itemOrder[i];
            itemSprite.GetComponent<Renderer>().material.mainTexture =
                OnDemandLoader.Load<Texture>("Sprites/ItemSprites/" + itemID);
            // The delay stays 0.1 s for items 0 to 29, then grows by 0.05 per step to 0.35 at item
            // 34, then by 0.15 per step to reach 1.1 s at item 39.
            if (i >= 30f)
            {
                waitTime += 0.05f;
            }

            if (i >= 35f)
            {
                waitTime += 0.1f;
            }

            if (i == 39)
            {
                confetti.SetActive(true);
            }

            yield return new WaitForSeconds(waitTime);
        }

        yield return new WaitForSeconds(5f);
        // Reuses Start as the reset, returning the lid and effects to their hidden starting state.
        Start();
        yield return null;
    }

    public void Update()
    {
    }
}
