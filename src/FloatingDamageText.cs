/*
 * Animates a pop-up damage number each time it is enabled. It scales up with an ease-out tween,
 * drifts upward and sideways, keeps turning along the line from the player's camera, fades out,
 * then deactivates itself so it can be shown again.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class FloatingDamageText : MonoBehaviour
{
    private TextMeshPro textMesh;
    private float speed;
    private readonly WaitForSeconds zeroFive = new WaitForSeconds(0.5f);
    private readonly WaitForSeconds two = new WaitForSeconds(2f);
    public float MaxWaitTime = 5f;

    void Awake()
    {
        // This is rolled once in Awake, so a reused pop-up keeps the same rise speed on every
        // enable.
        speed = Random.Range(1f, 3.5f);
        textMesh = GetComponent<TextMeshPro>();
    }

    private void OnEnable()
    {
        StartCoroutine(MoveNoise());
        transform.localScale = Vector3.zero; //reset before starting tween
        transform.DOScale(Vector3.one * 0.125f, 0.75f).SetEase(Ease.OutBack);
    }

    public TextMeshPro GetText()
    {
        return textMesh;
    }

    void Update()
    {
        if (Player.Instance != null)
            transform.forward =
                (transform.position - Player.Instance.GetPlayerFirstPersonCameraPosition()).normalized;
    }

    private IEnumerator MoveNoise()
    {
        var time = 0f;
        var randXDir = Random.Range(-1.0f, 1.0f);
        while (time < 1f)
        {
            transform.localPosition += new Vector3(randXDir, 0, 0) * (speed * Time.deltaTime);
            transform.position += Vector3.up * (speed * Time.deltaTime);
            textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b,
                time < 0.5f ? 1f : Mathf.Lerp(1, 0, (time - 0.5f) / 0.5f));
            // Progress runs from 0 to 1 over MaxWaitTime seconds. With the default of 5, alpha
            // stays 1 for the first 2.5 s, and at time 0.75 (3.75 s) it is 0.5.
            time += Time.deltaTime / MaxWaitTime;
            yield return null;
        }

        textMesh.color = Color.clear;

        yield return zeroFive;

        ResetPopUp();
    }

    private void ResetPopUp()
    {
        StopAllCoroutines(); //REALLY important, only ways to reset a repeating coroutine properly
        transform.position = Vector3.zero;
        textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 1f);
        gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        ResetPopUp();
    }
}
