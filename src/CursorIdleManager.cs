/*
 * Hides the mouse cursor after the mouse has been still for hideDelay seconds and shows it again
 * when the mouse moves.
 */
using UnityEngine;

/// <summary>
/// 常驻：鼠标一段时间不动就隐藏光标，移动或外部调用时再显示
/// </summary>
public class CursorIdleManager : KeptSingleton<CursorIdleManager>
{
    public float hideDelay = 3f;
    private float idleTime;
    private Vector3 lastMousePosition;

    private void Update()
    {
        // The first frame compares against the zero vector, so a mouse away from the origin counts
        // as movement.
        if (Input.mousePosition != lastMousePosition)
        {
            lastMousePosition = Input.mousePosition;
            ShowCursorExternally();
            return;
        }
        // The idle time keeps growing after the cursor is hidden; only movement or
        // ShowCursorExternally resets it.
        idleTime += Time.deltaTime;
        if (idleTime >= hideDelay)
        {
            Cursor.visible = false;
        }
    }

    public void ShowCursorExternally()
    {
        idleTime = 0;
        Cursor.visible = true;
    }
}
