/*
 * Static helpers giving the world-space rectangle seen by the main orthographic camera, recomputed
 * on every property access from its size, aspect and position; the camera reference is cached
 * until Refresh clears it.
 */
using UnityEngine;

public static class CameraTweaks
{
    private static Camera _mainCamera;
    private static Camera MainCamera
    {
        get
        {
            if (_mainCamera == null)
                _mainCamera = Camera.main;
            return _mainCamera;
        }
    }

    public static Rect WorldRect => GetOrthographicBounds();
    public static float Left => WorldRect.xMin;
    public static float Right => WorldRect.xMax;
    public static float Bottom => WorldRect.yMin;
    public static float Top => WorldRect.yMax;
    public static Vector2 Center => WorldRect.center;
    public static Vector2 Size => WorldRect.size;

    private static Rect GetOrthographicBounds()
    {
        // For orthographic size 5 and aspect 16:9 at (0, 0), height 10 and width about 17.8 give a
        // rect starting at (-8.9, -5).
        float height = MainCamera.orthographicSize * 2;
        float width = height * MainCamera.aspect;

        Vector3 cameraPosition = MainCamera.transform.position;

        return new Rect(
            cameraPosition.x - width / 2,
            cameraPosition.y - height / 2,
            width,
            height
        );
    }

    public static bool IsVisible(Vector2 worldPosition)
    {
        return WorldRect.Contains(worldPosition);
    }

    public static Vector2 ClampToBounds(Vector2 position, float padding = 0f)
    {
        // Padding shrinks the bounds inward on every side.
        return new Vector2(
            Mathf.Clamp(position.x, Left + padding, Right - padding),
            Mathf.Clamp(position.y, Bottom + padding, Top - padding)
        );
    }

    public static void Refresh()
    {
        _mainCamera = null;
    }
}
