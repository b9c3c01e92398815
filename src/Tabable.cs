using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Tabable : MonoBehaviour
{
    /// <summary>
    /// Read on each use, so it is the EventSystem that is current when Tab is pressed.
    /// </summary>
    EventSystem system => EventSystem.current;
    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("this script is on: " + gameObject.name);
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Tab moves down the navigation chain; nothing happens when no selectable is focused
            // or nothing lies below.
            Selectable next = system.currentSelectedGameObject?.GetComponent<Selectable>().FindSelectableOnDown();
            if (next == null)
            {
                return;
            }
            else
            {
                // The remember-username toggle is skipped so Tab goes from field to field.
                if (next.gameObject.name == "ToggleRememberUsername_LoginScreen")
                {
                    next = next.FindSelectableOnDown();
                }
            }
            
            if (next != null)
            {
                InputField inputfield = next.GetComponent<InputField>();
                if (inputfield != null)
                    inputfield.OnPointerClick(new PointerEventData(system));  //if it's an input field, also set the text caret

                system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
            }
        }
    }
}
