/*
 * Shows a Discord rich-presence activity from Start onward and keeps the SDK running by pumping
 * its callbacks every frame. Start creates the client, records the start time in Unix seconds, and
 * sends the details, image assets and that timestamp. Update then runs callbacks, and OnDestroy
 * disposes the client.
 */
using System;
using Discord;
using UnityEngine;

public class DiscordController : MonoBehaviour {
    [SerializeField] private long APPLICATION_ID = 0;
    [SerializeField] private string details = "Collecting $PRIRALIX";
    private readonly string state = "Current Floor: ";

    [SerializeField] private string largeImage = "siege";
    [SerializeField] private string largeText = "largeText";
    private readonly string smallImage = "company_logo";
    private readonly string smallText = "Sample Studio";

    Discord.Discord discord;
    long time;

    private void Start() {
        // The NoRequireDiscord flag tells the SDK not to require a running Discord client.
        discord = new Discord.Discord(APPLICATION_ID, (ulong)Discord.CreateFlags.NoRequireDiscord);
        time = DateTimeOffset.Now.ToUnixTimeSeconds();

        var activityManager = discord.GetActivityManager();

        var activity = new Discord.Activity {
            Details = details,
            Assets = {
                LargeImage = largeImage,
                LargeText = largeText,
                SmallImage = smallImage,
                SmallText = smallText
            },
            Timestamps = {
                Start = time
            }
        };

        activityManager.UpdateActivity(activity, (res) => {
            if (res != Discord.Result.Ok) {
                Debug.LogError("Error Connecting to Discord");
            }
            else {
                Debug.Log("Discord Status Set Correctly.");
            }
        });
    }

    private void Update() {
        try {
            discord.RunCallbacks();
        } catch {
            // Any exception from the SDK removes only this component, whose OnDestroy then
            // disposes the client, so callbacks stop.
            Destroy(this);
        }
    }

    private void OnDestroy() {
        // Releases the SDK handle created in Start, also when the component is removed before
        // quitting.
        discord?.Dispose();
    }
}
