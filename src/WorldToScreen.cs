/*
 * Turns a world point into canvas units measured from the canvas center, using the main camera's
 * viewport coordinates scaled by the canvas rect's sizeDelta. Example: viewport (0.75, 0.5) on a
 * 1080x1920 canvas gives (270, 0). Intermediate results are kept in static fields that each call
 * overwrites.
 */
using UnityEngine;
 
public static class WorldToScreen {
    private static Vector2 _screenPosition;
    private static Vector2 _viewportPosition;
     
    public static Vector2 Convert(Vector3 worldPos, Canvas canvas) {
        var _canvasRect = canvas.GetComponent<RectTransform>();
        _viewportPosition = Camera.main.WorldToViewportPoint(worldPos);
        _screenPosition.x = _viewportPosition.x * _canvasRect.sizeDelta.x - (_canvasRect.sizeDelta.x * 0.5f);
        _screenPosition.y = _viewportPosition.y * _canvasRect.sizeDelta.y - (_canvasRect.sizeDelta.y * 0.5f);
        return _screenPosition;
    }
}
