/*
 * A debug overlay that, at most once per second, writes the frame rate and the player's world
 * position into child Text objects named Line1 to Line4, and blanks the last two.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugData : MonoBehaviour
{
    private Text line1;
    private Text line2;
    private Text line3;
    private Text line4;

    private void Start()
    {
        line1 = gameObject.transform.Find("Line1").GetComponent<Text>();
        line2 = gameObject.transform.Find("Line2").GetComponent<Text>();
        line3 = gameObject.transform.Find("Line3").GetComponent<Text>();
        line4 = gameObject.transform.Find("Line4").GetComponent<Text>();
    }
    
    private float lastUpdateTime;
    private void Update()
    {
        // lastUpdateTime starts at 0, so the first refresh waits until Time.time reaches 1 second.
        // FPS comes from a single frame's deltaTime, e.g. 0.02 s shows 50.
        if ((Time.time - lastUpdateTime < 1))
            return;
        lastUpdateTime = Time.time;
        // Line1 - FPS
        line1.text = "FPS: " + (1.0F / Time.deltaTime).ToString("0") ;
        // Line2 - Player Pos
        line2.text = "POSITION: " + Player.Instance.transform.position.ToString();
        line3.text = "";
        line4.text = "";
    }


}
