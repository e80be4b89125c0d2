/*
 * Turns pointer presses and drags on a joystick image into a direction with each component clamped
 * to -1..1, and zeroes it when the pointer lifts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VirtualJoystickDpad : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
    public Image joystickImage;

    [HideInInspector]
    public Vector2 inputDirection;




    private void Awake()
    {
        inputDirection = Vector2.zero;

        gameObject.SetActive(true);
    }

    public void OnPointerDown(PointerEventData pointerEventData)
    {
        // Treats the press as a drag, so input starts at once without waiting for movement.
        OnDrag(pointerEventData);
    }

    public void OnPointerUp(PointerEventData pointerEventData)
    {
        inputDirection = Vector2.zero;
    }

    public void OnDrag(PointerEventData pointerEventData)
    {
        Vector2 localPoint = Vector2.zero;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(joystickImage.rectTransform, pointerEventData.position, pointerEventData.pressEventCamera, out localPoint);
        // Dividing by sizeDelta turns the local point into a fraction of the image's width and
        // height.
        localPoint = localPoint / joystickImage.rectTransform.sizeDelta;

        inputDirection = localPoint;
        // Maps x of 0..1 and y of -1..0 (a top-left pivot) onto -1..1. For example, (0.5, -0.5)
        // becomes (0, 0), the centre.
        inputDirection = inputDirection * 2f + new Vector2(1f, -1f);
        // Points dragged outside the image would exceed ±1, so each axis is clamped.
        inputDirection.x = Mathf.Clamp(inputDirection.x, -1, 1);
        inputDirection.y = Mathf.Clamp(inputDirection.y, -1, 1);
    }
}
