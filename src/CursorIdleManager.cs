using UnityEngine;

/// <summary>
/// 常驻：鼠标一段时间不动就隐藏光标，移动或外部调用时再显示
/// </summary>
public class CursorIdleManager : MonoBehaviour
{
    public static CursorIdleManager Instance { get; private set; }

    public float hideDelay = 3f;
    private float idleTime;
    private Vector3 lastMousePosition;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        if (Input.mousePosition != lastMousePosition)
        {
            lastMousePosition = Input.mousePosition;
            ShowCursorExternally();
            return;
        }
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
