using UnityEngine;

public class TouchBase : MonoBehaviour
{
    public enum TouchBaseType
    {
        TouchDown,
        TouchMove,
        TouchUp,
    }

    public delegate void OnTouched(int index, TouchBaseType touchType, Vector3 touchPos);
    OnTouched onTouched;

    public void RegistTouchFunc(OnTouched touchFunc)
    {
        onTouched += touchFunc;
    }

    // Called by Game.Update each frame. On phones Unity turns the first touch into mouse events,
    // so the mouse serves both.
    public void InvokeUpdate(float timDelta)
    {
        if (onTouched == null)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            onTouched(0, TouchBaseType.TouchDown, Input.mousePosition);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            onTouched(0, TouchBaseType.TouchUp, Input.mousePosition);
        }
        else if (Input.GetMouseButton(0))
        {
            onTouched(0, TouchBaseType.TouchMove, Input.mousePosition);
        }
    }
}
