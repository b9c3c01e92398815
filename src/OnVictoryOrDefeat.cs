/*
 * On enable, shows the end screen and slows game time toward 0.1. Disabling restores normal speed.
 */
using System.Collections;
using UnityEngine;

public class OnVictoryOrDefeat : MonoBehaviour
{
    void OnEnable()
    {
        if (gameObject.scene.isLoaded)
        {
            UIManager.Instance.ShowEndScreen();
            StartCoroutine(LerpTimeScale());
        }      
    }

    private void OnDisable()
    {
        Time.timeScale = 1;
    }

    IEnumerator LerpTimeScale()
    {
        float progress = 0;
        float maxDuration = 1.5f;
        while (progress < 1)
        {
            Time.timeScale = Mathf.Lerp(1, 0.1f, progress);
            // Time.deltaTime is itself scaled by timeScale, so progress slows as time slows and
            // the ramp takes longer than 1.5 real seconds.
            progress += Time.deltaTime / maxDuration;
            yield return null;
        }

        Player.Instance.updatePlayer = false;
    }
}
