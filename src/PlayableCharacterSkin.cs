/*
 * Switches one character skin on or off and fits the scene to it when it turns on. Awake caches
 * the skin's renderer and finds the parent player and UI camera positioner, taking its player
 * renderer. It subscribes HandleSkinChange to SkinActiveEvent, so only ActivateSkin triggers the
 * fitting. Fitting notifies OnInitProvide listeners and sets the first-person camera height. It
 * moves the UI render camera while character select is open, and scales the root and chat bubble
 * container. The editor variants toggle the same renderers and objects but raise no event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PlayableCharacterSkin : MonoBehaviour
{
    private PlayerEntity connectedPlayer;
    private UICameraPositioner uiCamera;
    private PlayerUIRenderer playerRenderer;

    [NonSerialized]
    public SkinnedMeshRenderer SkinnedMeshRenderer;
    private void Awake()
    {
        SkinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
        connectedPlayer = GetComponentInParent<PlayerEntity>();
        // A UICameraPositioner must exist on this object or a parent. Awake calls into it on the
        // next line without checking.
        uiCamera = GetComponentInParent<UICameraPositioner>();
        playerRenderer = uiCamera.GetPlayerRenderer();
        SkinActiveEvent.AddListener(HandleSkinChange);
    }
    /// <summary>
    /// Raised with this skin at the start of every skin change.
    /// </summary>
    internal event Action<PlayableCharacterSkin> OnInitProvide;

    [SerializeField] float cameraViewSize = 1; // In the edit player scene. Also used when clicking edit character upon login, when both happen at the same time.

    [SerializeField] float cameraHeight = 1.63f;

    [SerializeField] float chatBubbleContainerHeight = 308.42f;

    [Space] [SerializeField] Vector3 characterSize = Vector3.one;

    [NonSerialized] public UnityEvent SkinActiveEvent = new UnityEvent();
    private void HandleSkinChange()
    {
        OnInitProvide?.Invoke(this);
        // Only the height is replaced. For example, a pivot at (0, 1.5, 0.2) becomes (0, 1.63,
        // 0.2) with the default height.
        if(connectedPlayer.FirstPersonCameraPivot != null)
        {
            Vector3 camPos = connectedPlayer.FirstPersonCameraPivot.localPosition;
            camPos.y = cameraHeight;
            connectedPlayer.FirstPersonCameraPivot.localPosition = camPos;
        }
        // The camera placement and view size apply only while the character select canvas is open.
        if( playerRenderer.CharacterSelectCanvasOpen() && uiCamera != null)
        {
            uiCamera.GetPlayerRenderCameraTransform().localPosition = characterSelectPosition;
            playerRenderer.GetCamera().orthographicSize = cameraViewSize;
        }
        // Sets an absolute scale, so any earlier scale on root is lost.
        root.transform.localScale = characterSize;
        Vector3 chatVec = chatBubbleContainer.localPosition;
        chatVec.y = chatBubbleContainerHeight;
        chatBubbleContainer.localPosition = chatVec;
    }

    [SerializeField] Transform chatBubbleContainer;

    [Space] [SerializeField] Vector3 characterSelectPosition = new Vector3 (1.206f, 1.214f, 1.895f);

    /// <summary>
    /// These child objects are toggled through SetActive, as whole objects.
    /// </summary>
    [Space] [SerializeField] List<GameObject> TargetedSkinMeshes = new List<GameObject>();

    /// <summary>
    /// These renderers only have their enabled flag toggled, leaving their objects active.
    /// </summary>
    [SerializeField] List<SkinnedMeshRenderer> tragetedSkinMeshes = new List<SkinnedMeshRenderer>();

    [SerializeField] Transform root;
    public void DeactivateSkin()
    {
        SkinnedMeshRenderer.enabled = false;
        foreach(GameObject go in TargetedSkinMeshes)
        {  
            go.SetActive(false); 
        }
        foreach (SkinnedMeshRenderer renderer in tragetedSkinMeshes)
        {
            renderer.enabled = false;
        }
    }

    /// <summary>
    /// Turns on everything that DeactivateSkin turned off, then raises SkinActiveEvent so
    /// HandleSkinChange refits the cameras, scale and chat bubble.
    /// </summary>
    public void ActivateSkin()
    {
        SkinnedMeshRenderer.enabled = true;

        foreach (GameObject go in TargetedSkinMeshes)
        {
            go.SetActive(true);
        }
        foreach (SkinnedMeshRenderer renderer in tragetedSkinMeshes)
        {
            renderer.enabled = true;
        }

        SkinActiveEvent?.Invoke();
    }

    public void DeactivateEditor()
    {
        // Reads the renderer on each call rather than using the field cached in Awake.
        GetComponent<SkinnedMeshRenderer>().enabled = false;

        foreach (GameObject go in TargetedSkinMeshes)
        {
            go.SetActive(false);
        }
        foreach (SkinnedMeshRenderer renderer in tragetedSkinMeshes)
        {
            renderer.enabled = false;
        }
    }

    /// <summary>
    /// Same toggling as ActivateSkin, without raising SkinActiveEvent, so no camera or scale
    /// changes follow.
    /// </summary>
    public void ActivateEditor()
    {
        GetComponent<SkinnedMeshRenderer>().enabled = true;

        foreach (GameObject go in TargetedSkinMeshes)
        {
            go.SetActive(true);
        }

        foreach (SkinnedMeshRenderer renderer in tragetedSkinMeshes)
        {
            renderer.enabled = true;
        }
    }
}
