using UnityEngine;
using TMPro;

[ExecuteAlways]
public class CryptoTextPrefixer : MonoBehaviour
{
    [Header("Settings"), SerializeField] private TMP_Text _text;
    [SerializeField] private float _xOffset;
    
    private void LateUpdate()
    {
        // Runs in edit mode too, so this guard keeps the editor quiet until a text is assigned.
        if (_text == null) return;
        
        // Calculating the width of the TMP text.
        float txtWidth = _text.preferredWidth;
        
        // Calculating the anchored position of the TMP text.
        Vector2 txtPosition = _text.rectTransform.anchoredPosition;
        // Puts this object at the left edge of the text plus an offset. For example, at x 100 with
        // width 80 and offset -10, it lands at 50. This assumes the text pivot is centred.
        float xPosition = txtPosition.x - txtWidth / 2 + _xOffset;
        
        // Updating this text mesh anchored position by the adjacent TMP text.
        ((RectTransform) transform).anchoredPosition = new Vector2(xPosition, txtPosition.y);
    }
}
