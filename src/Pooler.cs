/*
 * Pools floating text labels. Start instantiates 25 copies of the template under textParent, each
 * with a TranslateFloatingText component and left inactive. SpawnFloatingText takes the first
 * inactive copy and activates it with the given text and colour. A coroutine deactivates it 3
 * seconds later so it can be reused. When all 25 are active, the request is silently dropped.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Pooler : MonoBehaviour
{
    public static Pooler Instance;

    [SerializeField]
    private TextMeshProUGUI floatingTextObject;
    [SerializeField]
    private Transform textParent;

    private RectTransform floatingTextObjectTransform;

    public List<TextMeshProUGUI> pooledObjects = new List<TextMeshProUGUI>();
    private int amountToPool = 25;

    /// <summary>
    /// One WaitForSeconds shared by every Recycle coroutine, rather than allocating a new one per
    /// spawn.
    /// </summary>
    readonly WaitForSeconds recycleDelay = new WaitForSeconds(3);

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        floatingTextObjectTransform = floatingTextObject.GetComponent<RectTransform>();

        for (int i = 0; i < amountToPool; i++)
        {
            var floatObject = Instantiate(floatingTextObject, floatingTextObjectTransform.position, Quaternion.identity, textParent);
            floatObject.gameObject.AddComponent<TranslateFloatingText>();
            floatObject.gameObject.SetActive(false);
            pooledObjects.Add(floatObject);
        }
    }
    private TextMeshProUGUI GetPooledObject()
    {
        // Indexes up to amountToPool, so it must not run before Start has filled the list with
        // that many entries.
        for (int i = 0; i < amountToPool; i++)
        {
            if (!pooledObjects[i].gameObject.activeInHierarchy)
            {
                return pooledObjects[i];
            }
        }

        return null;
    }

    public void SpawnFloatingText(string displayString, Color color)
    {
        var floatingText = GetPooledObject();

        if (floatingText != null)
        {
            floatingText.gameObject.SetActive(true);
            floatingText.SetText(displayString);
            floatingText.color = color;
            
            StartCoroutine(Recycle(floatingText.gameObject));
        }
    }

    private IEnumerator Recycle(GameObject floatingText)
    {
        yield return recycleDelay; //time dead for after the action finishes playing

        floatingText.SetActive(false);
    }
}
