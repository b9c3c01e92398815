/*
 * Adds chat lines as instances of a loaded prefab under a panel found by name, keeps at most 100,
 * and can clear them all.
 */
using TMPro;

using System.Collections.Generic;
using UnityEngine;

public class ChatBox : MonoBehaviour
{
    [SerializeField] private TMP_Text placeHolderText;

    [System.NonSerialized]
    public bool UsingChatBox = false;

    /// <summary>
    /// When the cap is reached, the oldest message is destroyed before the new one is added, so the
    /// count never goes above 100.
    /// </summary>
    const int MAX_MESSAGES = 100;
    GameObject chatPanel;
    GameObject chatMessage;
    void Start()
    {
        chatMessage = OnDemandLoader.Load<GameObject>("Prefabs/Interfaces/chatMessage");
        chatPanel = GameObject.Find("ChatBoxContentPanel");

        placeHolderText.text = InputMessageHandler.Instance.Interpolate("Press [[Chat]] to chat.");
    }

    List<GameObject> messageList = new List<GameObject>();
    public void SendMessageToChat(int rank, string name, string text)
    {
        if(messageList.Count >= MAX_MESSAGES)
        {
            Destroy(messageList[0]);
            messageList.Remove(messageList[0]);
        }

        GameObject newMessage = Instantiate(chatMessage, chatPanel.transform);
        // Rank -1 shows the bare text, for example a system line; any other rank goes to setData
        // for the rank icon and name formatting.
        if (rank == -1) // Shows message only.
        {
            newMessage.GetComponent<ChatMessage>().SetData(text);
        }
        else // Shows All Detailss
        {
            // Wraps the name in bold brackets and orange colour using TextMeshPro rich-text tags;
            // the message body is bolded.
            string uName = "<b>[</b>" + "<color=orange>" + name + "</color>" + "<b>]</b>";
            string uMessage = "<b>" + text + "</b>";
            newMessage.GetComponent<ChatMessage>().setData(rank, uName, uMessage);
        }

        messageList.Add(newMessage);
    }
    public void ClearChat()
    {
        foreach (var elem in messageList)
        {
            Destroy(elem);
        }
        messageList.Clear();
    }
}
