/*
 * Fills one chat line's text and shows or hides its rank icon.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class ChatMessage : MonoBehaviour
{
    public Image modIcon;

    TMP_Text tMessage;
    float pos;
    public void SetData(string message) {

        // Takes the first Image in its own object or children as the icon and hides it by setting
        // alpha to 0.
        modIcon = gameObject.GetComponentInChildren<Image>();
        modIcon.color = new Color(1,1,1,0);

        tMessage = GetComponent<TMP_Text>();
        tMessage.text = message;
    }
    public void setData(int rights, string username, string message)
    {
        modIcon = gameObject.GetComponentInChildren<Image>();

        bool isRank = false;
        // Rights 2, 3 and 4 and then 5 or above each pick their own icon; 1 or below hides the
        // icon, so no icon is loaded for these.
        if (rights == 2) {
            modIcon.gameObject.SetActive(true);
            modIcon.sprite = OnDemandLoader.Load<Sprite>("Sprites/moderator");
            isRank = true;
        }
        if (rights == 3) {
            modIcon.gameObject.SetActive(true);
            modIcon.sprite = OnDemandLoader.Load<Sprite>("Sprites/staff");
            isRank = true;
        }
        if (rights == 4) {
            modIcon.gameObject.SetActive(true);
            modIcon.sprite = OnDemandLoader.Load<Sprite>("Sprites/admin");
            isRank = true;
        }
        if (rights >= 5) {
            modIcon.sprite = OnDemandLoader.Load<Sprite>("Sprites/owner");
            modIcon.gameObject.SetActive(true);
            isRank = true;
        }
        if (rights <= 1) {
            modIcon.gameObject.SetActive(false);
        }

        tMessage = gameObject.GetComponent<TMP_Text>();
        tMessage.text = username + ": " + message;

        // Seven leading spaces leave room for the visible rank icon before the name.
        if(isRank) tMessage.text = "       " + tMessage.text;
    }
}
