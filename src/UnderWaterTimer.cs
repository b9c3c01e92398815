/*
 * Shows a draining bar for time spent under water. It pops in on enable, empties in steps toward
 * MaxDuration, and hides itself when the camera rises above Client.WATER_HEIGHT or the player
 * dies.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UnderWaterTimer : MonoBehaviour
{

    [SerializeField] Image underWaterTimer;

	[System.NonSerialized]
	public float MaxDuration;

	float timer;

	void OnEnable()
    {
		transform.localScale = Vector3.zero;
		timer = 0;
		underWaterTimer.fillAmount = 1;
		transform.DOScale(Vector3.one, 0.15f).SetEase(Ease.InOutBack);
    }
	void Update()
    {
		if (Player.Instance.IsAlive())
		{
			float elapsedFraction = Mathf.Clamp01(timer / MaxDuration); 
			// Rounding up drains the fill in steps of 1/MaxDuration. With MaxDuration 10 and timer
			// 3.2, (1 - 0.32) * 10 = 6.8 rounds up to 7, which gives a fill of 0.7.
			float underWaterTimerFillAmount = Mathf.CeilToInt((1 - elapsedFraction) * MaxDuration) / MaxDuration;

			underWaterTimer.fillAmount = underWaterTimerFillAmount;

			timer += Time.deltaTime;

			if (timer >= MaxDuration)
				timer = MaxDuration;

			if (Player.Instance.GetPlayerFirstPersonCameraPosition().y > Client.WATER_HEIGHT)
			{
				timer = 0;
				Debug.ClearDeveloperConsole();
				ResetState();

			}
		}
		else
		{
			ResetState();
		}

	}

	void ResetState()
    {
		timer = 0;
		// The fill resets and the object deactivates only after the shrink finishes, so the next
		// OnEnable starts from a full bar.
		transform.DOScale(Vector3.zero, 0.15f).OnComplete(() => {
			underWaterTimer.fillAmount = 1;
			gameObject.SetActive(false);
		});
	}
}
