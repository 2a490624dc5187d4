/*
 * Rotates this object around its vertical axis in response to EasyGesture drag events, hiding the
 * objects in s whenever a drag arrives. It subscribes while enabled and unsubscribes while
 * disabled, so no rotation happens while the component is inactive.
 */
using UnityEngine;

public class DragExample : MonoBehaviour
{
    public GameObject[] s;

    void OnEnable()
    {
        //Consume swipe events
        EasyGesture.onDrag += OnDrag;
    }

    void OnDisable()
    {
        //Unsuscribe to events
        EasyGesture.onDrag -= OnDrag;
    }

    //When the user drag on screen
    void OnDrag(EasyGesture.Gesture type, float speed)
    {
        for (int i = 0; i < s.Length; i++)
        {
            s[i].SetActive(false);
        }

        // Drags map to opposite rotation directions from swipes in the same direction.
        speed *= 50;
        switch (type)
        {
            case EasyGesture.Gesture.LeftDrag:
                transform.Rotate(Vector3.down * speed * Time.deltaTime);
                break;
            case EasyGesture.Gesture.RightDrag:
                transform.Rotate(Vector3.up * speed * Time.deltaTime);
                break;

            case EasyGesture.Gesture.SwipeLeft:
                transform.Rotate(Vector3.up * speed * Time.deltaTime);
                break;
            case EasyGesture.Gesture.SwipeRight:
                transform.Rotate(Vector3.down * speed * Time.deltaTime);
                break;
        }
    }


}
