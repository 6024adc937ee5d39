/*
 * Hides the cursor, then after other updates eases the camera toward its target, pulled part of
 * the way toward the mouse so the view leads where the player aims.
 */
using UnityEngine;


public class CameraMove : MonoBehaviour
{
    [Header("Следование")]
    public Transform target;
    public float smoothTime = 0.15f;
    public Vector3 offset = new Vector3(0, 0, -10);

    [Header("Влияние мыши")]
    [Range(0f, 1f)] public float mouseInfluence = 0.3f;
    public float maxMouseOffset = 3f;

    private Vector3 _currentVelocity = Vector3.zero;
    private Camera _cam;

    private void Start()
    {
        Cursor.visible = false;
        _cam = GetComponent<Camera>();
    }

    private void LateUpdate()
    {
        if (target == null) return;

        // Позиция мыши в мировых координатах
        Vector3 mouseWorld = _cam.ScreenToWorldPoint(Input.mousePosition);
        mouseWorld.z = 0f;

        // Отклонение от цели с влиянием мыши
        Vector3 mouseOffset = (mouseWorld - target.position) * mouseInfluence;
        // Example: a mouse 10 units right of the target with influence 0.3 gives 3 units, and any
        // larger pull is capped at maxMouseOffset.
        mouseOffset = Vector3.ClampMagnitude(mouseOffset, maxMouseOffset);

        Vector3 desiredPosition = target.position + mouseOffset + offset;
        transform.position = Vector3.SmoothDamp(
            transform.position,
            desiredPosition,
            ref _currentVelocity,
            smoothTime
        );
    }
    
}
