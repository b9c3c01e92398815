/*
 * Holds inspector references to a condition object, an input-field blocker and three navigation
 * buttons which, per the header, change depending on that object.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePadSelectionConditioner : MonoBehaviour
{
    [SerializeField] private GameObject conditionObject;

    [Space, Header("These are the navigation buttons that change depending on 'conditionObject'")]
    [SerializeField] private Button changeMobileNumberButton;
    [SerializeField] private Button crypto_ReturnButton;
    [SerializeField] private Button newMobileNumberButton;

    [SerializeField] private GameObject gamePadInputFieldBlocker;
    
    void Awake()
    {
        
    }
}
