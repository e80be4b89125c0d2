/*
 * Tracks a UI button's pointer state. isPressed stays true while the pointer is down. isReleased
 * is set on pointer up and cleared in LateUpdate, so Update readers see it only briefly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VirtualJoystickButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    public Image joystickImage;

    [HideInInspector]
    public bool isPressed;
    [HideInInspector]
    public bool isReleased;

    void Awake()
    {
        gameObject.SetActive(true);
    }

    private void LateUpdate()
    {
        // Clearing here, after all Update calls, limits the release flag to the frame it was
        // raised in.
        isReleased = false;
    }

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        isPressed = true;
    }


    public void OnPointerUp(PointerEventData pointerEventData)
    {
        isPressed = false;
        isReleased = true;
    }
}
