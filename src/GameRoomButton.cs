/*
 * Fills in a room entry in the room list. AssignButtonInfo labels it with the owner's name and
 * player count, renames the object to Join_Room_ plus the owner's name, wires its click to
 * ActionButton with that name, and then sets explicit gamepad navigation. Up and down link it with
 * the sibling above, and left and right point at the first child of another instance list chosen
 * by the room's maximum players.
 */
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Button prefab that gets instantiated on the game room panel. 
/// </summary>
public class GameRoomButton : MonoBehaviour
{
    private Button thisButton;
    
    [SerializeField]
    private TextMeshProUGUI playerCountText;
    
    public TextMeshProUGUI buttonNameText;
    [SerializeField] private GameObject lockIcon;

    private void Awake()
    {
        lockIcon.SetActive(false);
        thisButton = GetComponent<Button>();
    }

    public void AssignButtonInfo(string ownerName, int playersInRoom, int maxPlayersAllowed)
    {
        buttonNameText.text = ownerName + "'s Room";
        playerCountText.text = $"{playersInRoom}/{maxPlayersAllowed}";
        gameObject.name = "Join_Room_" + ownerName;
        // Listeners pile up across repeated calls. The lambda reads gameObject.name at click time.
        thisButton.onClick.AddListener(() => ActionButton.ButtonPressed(gameObject.name));

        SetButtonNavigation(maxPlayersAllowed);
    }

    private void SetButtonNavigation(int maxPlayers)
    {
        Navigation nav = thisButton.navigation;
        nav.mode = Navigation.Mode.Explicit;

        // Set the button's parent selectable UP
        int thisButtonSiblingIndex = transform.GetSiblingIndex();
        // A Button must sit at the previous sibling index, so this entry cannot be the parent's
        // first child. The link goes both ways because that sibling's navigation is edited too.
        Button siblingAboveButton = transform.parent.GetChild(thisButtonSiblingIndex -1).GetComponent<Button>();
        Navigation siblingAboveNav = siblingAboveButton.navigation;
        siblingAboveNav.selectOnDown = thisButton;
        siblingAboveButton.navigation = siblingAboveNav;
        nav.selectOnUp = siblingAboveButton;

        // Two-player rooms sit between the solo and squad lists, and four-player rooms link left
        // to the duo list only. Other sizes log an error and leave left and right as the copied
        // navigation had them.
        if (maxPlayers == 2)
        {
            nav.selectOnLeft = UIManager.Instance.SoloInstanceParent.GetChild(0).GetComponent<Selectable>();
            nav.selectOnRight = UIManager.Instance.SquadInstanceParent.GetChild(0).GetComponent<Selectable>();
        }
        else if (maxPlayers == 4)
        {
            nav.selectOnLeft = UIManager.Instance.DuoInstanceParent.GetChild(0).GetComponent<Selectable>();
            nav.selectOnRight = null;
        }
        else
        {
            Debug.LogError($"{maxPlayers} amount is incorrect. There should be only 2 or 4." + "");
        }

        thisButton.navigation = nav;

    }
        
}
