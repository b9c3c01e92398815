/*
 * Animates a floating score popup each time its object is enabled. On enable it returns to its
 * starting position and turns yellow with an angle in 250–349° while ScoreManager is adding
 * points, or red with an angle in 150–279° otherwise. For 1.5 s it then fades toward transparent
 * and moves at 100 units per second. Sine gives x and cosine gives y, so 270° moves it straight
 * left and 180° straight down.
 */
using UnityEngine;
using TMPro;

public class TranslateFloatingText : MonoBehaviour
{
    private TextMeshProUGUI thisText;
    private float lifeTime = 1.5f, startTime;
    readonly Color yellowColor = Color.yellow, redColor = Color.red;
    private Vector3 startingPosition;
    private RectTransform thisTransform;
	const float speed = 100f;
	float angle;
	Vector2 randomDirection;
	Color noAlpha;

	private void Awake()
	{
		thisTransform = GetComponent<RectTransform>();
		// Read once in Awake, so every later enable starts from the same spot.
		startingPosition = thisTransform.localPosition;
		thisText = GetComponent<TextMeshProUGUI>();
	}
	private void OnEnable()
	{
		startTime = Time.time;
		thisTransform.localPosition = startingPosition;
		if (ScoreManager.Instance.isAddingPoints)
		{
			thisText.color = yellowColor;
			noAlpha = new Color(1, 1, 0, 0);
			angle = Random.Range(250, 350);
		}
		else
		{
			thisText.color = redColor;
			noAlpha = new Color(1, 0, 0, 0);
			angle = Random.Range(150, 280);
		}
		//set randomized direction translation
		angle *= Mathf.Deg2Rad;
		randomDirection = new Vector2(Mathf.Sin(angle), Mathf.Cos(angle));
	}
	void Update()
	{
		if (Time.time - startTime < lifeTime)
		{
			//fade the text color out to transparent over its lifetime
			Color currentColor = ScoreManager.Instance.isAddingPoints ? yellowColor : redColor;
			thisText.color = Color.Lerp(currentColor, noAlpha, (Time.time - startTime)/ lifeTime);

			// Alpha falls linearly and reaches 0.05 at about 1.43 s, when it snaps to fully
			// transparent.
			if (thisText.color.a <= 0.05f)
            {
				thisText.color = noAlpha;
            }
			//translate text
			transform.Translate(randomDirection * speed * Time.deltaTime);
		}
	}
}
