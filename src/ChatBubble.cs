/*
 * Shows a speech bubble above a character, fading it in, holding it for a time based on message
 * length, and then fading it out. Update hides the text and culls the bubble image when the
 * owner's collider is outside the camera frustum or 10 units or more away. LateUpdate turns the
 * bubble to face the player's camera. A new message stops any running display and fade coroutines
 * before starting fresh ones, so only one pair runs at a time.
 */
using System.Collections;

using TMPro;

using Unity.Mathematics;

using UnityEngine;
using UnityEngine.UI;


public class ChatBubble : MonoBehaviour
{
    [SerializeField] private Collider RootParentCollider;
    [SerializeField] private float3 Offset;
    [SerializeField] private TextMeshProUGUI speechText;
    private Image bubbleImage;

    bool IsCoroutineRunning;
    IEnumerator messageCoroutine;
    IEnumerator fadeCoroutine;
    new Camera camera;
    CanvasGroup canvasGroup;

    const float fadeOutDuration = 1.5f;
    /// <summary>
    /// A cached yield for the fade-out time, so the display coroutine waits as long as the fade-out
    /// lasts.
    /// </summary>
    readonly WaitForSeconds FadeDuration = new(fadeOutDuration);
    WaitForSeconds FullOpacityText;

    void Awake()
    {
        bubbleImage = GetComponent<Image>();
        canvasGroup = GetComponentInParent<CanvasGroup>();
        // A zero-duration fade to alpha 0 starts the bubble hidden; the loop is skipped and alpha
        // is set to 0 at once.
        StartCoroutine(FadeSpeechBubble(1.0f, 0.0f, 0.0f));
    }

    void Start() {
        camera = GameObject.Find("FirstPerson_Camera").GetComponent<Camera>();
    }

    void Update()
    {
        // Both the frustum test on the collider bounds and the distance limit of 10 units must
        // pass for the bubble to be visible.
        bool isVisible = GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(camera), RootParentCollider.bounds) && Vector3.Distance(RootParentCollider.gameObject.transform.position, camera.transform.position) < 10.0f;
        speechText.enabled = isVisible;
        bubbleImage.canvasRenderer.cull = !isVisible; 
    }

    void LateUpdate()
    {
        // If the player is available / alive, face the speech bubble palyer's camera.
        if (Player.Instance != null)
            transform.forward = Player.Instance.cameraController.playerCam.transform.forward;
    }

    public void DisplayMessage(string text)
    {
        // Stops the previous message so its timed fade-out cannot hide the new one.
        if(IsCoroutineRunning)
        {
            StopCoroutine(messageCoroutine);
            StopCoroutine(fadeCoroutine);
            IsCoroutineRunning = false;
        }
        // StartCoroutine fails on an inactive object, so messages sent while it is inactive are
        // dropped.
        if(gameObject.activeInHierarchy)
        {
            fadeCoroutine = FadeSpeechBubble(0.0f, 1.0f, 0.75f);
            messageCoroutine = Co_DisplayMessage(text);

            StartCoroutine(messageCoroutine);
            StartCoroutine(fadeCoroutine);
        }
    }
    IEnumerator Co_DisplayMessage(string text)
    {
        IsCoroutineRunning = true;
        speechText.text = text;
        speechText.ForceMeshUpdate();

        // Hold times: up to 10 characters 3 s, 11 to 20 characters 5 s, 21 to 40 characters 7 s,
        // longer 10 s; a 15-character message stays fully visible for 5 s.
        int length = text.Length;
        if (length <= 10)
        {
            FullOpacityText = new WaitForSeconds(3.0f);
        }
        else if (length > 10 && length <= 20)
        {
            FullOpacityText = new WaitForSeconds(5.0f);
        }
        else if (length > 20 && length <= 40)
        {
            FullOpacityText = new WaitForSeconds(7.0f);
        }
        else
        {
            FullOpacityText = new WaitForSeconds(10.0f);
        }

        yield return FullOpacityText;
        // Stops a fade-in that may still be running, so two fades do not write alpha at once.
        StopCoroutine(fadeCoroutine);
        fadeCoroutine = FadeSpeechBubble(1.0f, 0.0f, fadeOutDuration);
        StartCoroutine(fadeCoroutine);

        yield return FadeDuration;
        // Cleared only after the fade-out has had time to finish.
        IsCoroutineRunning = false;
    }

    IEnumerator FadeSpeechBubble(float startAlpha, float endAlpha, float maxDuration)
    {
        float progress = 0;
        // progress goes from 0 to 1 as the lerp factor, growing by deltaTime/maxDuration. For
        // example, 0.75 s at 60 fps takes about 45 frames.
        while (progress < 1.0f)
        {
            canvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, progress);
            progress += Time.deltaTime / maxDuration;
            yield return null;
        }

        canvasGroup.alpha = endAlpha;
    }


    
}
