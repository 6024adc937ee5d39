/*
 * Places this object at the mouse's world position every frame.
 */
using UnityEngine;

public class FollowMouse : MonoBehaviour
{
    private Camera mainCamera;

    void Start()
    {
        mainCamera = Camera.main;
    }

    void Update()
    {
        Vector3 mousePos = Input.mousePosition;
        // E.g. a camera at z -10 facing +z gives depth 10, which puts the point on the z 0 plane.
        mousePos.z = -mainCamera.transform.position.z; // Учитываем глубину камеры
        
        Vector3 worldPos = mainCamera.ScreenToWorldPoint(mousePos);
        transform.position = worldPos;
    }
}
