/*
 * Moves one paddle left and right within the camera's visible width. On desktop, arrow keys move
 * only the paddle the ball is heading toward. On mobile, PGameManager passes a touch position
 * through mobileHandleMovement, and Update glides toward its x until within 0.05 units, then
 * clears the touch. The bounds are computed in Start and again whenever RectTransform dimensions
 * change.
 */
using UnityEngine;

public class PaddleController : MonoBehaviour
{
    [Header("Movement Settings")]
    private float moveSpeed = 10f;

    public KeyCode leftKey = KeyCode.LeftArrow;
    public KeyCode rightKey = KeyCode.RightArrow;

    private SpriteRenderer spriteRenderer;
    private float minX;
    private float maxX;
    private string paddleName;
    /// <summary>
    /// NaN in both components marks that no touch is pending; it is reset to this after the paddle
    /// arrives.
    /// </summary>
    public Vector2 touchPos = new Vector2(float.NaN, float.NaN);

    void Start()
    {
        // Cached once; Update tells the paddles apart by whether this contains "bottom" or "top".
        paddleName = name;
        spriteRenderer = GetComponent<SpriteRenderer>();
        // On mobile the paddle is wider and faster. The bounds are computed after this scale
        // change.
        if (PGameManager.Instance.isMobile)
        {
            transform.localScale = new Vector3(5, transform.localScale.y, 1);
            moveSpeed = 15;
        }
        CalculateScreenBounds();
    }

    void Update()
    {
        // On desktop only one paddle reacts to keys: the bottom one while the ball moves down
        // (ballMovingDown true), the top one otherwise.
        if (!PGameManager.Instance.isMobile)
        {
            if (PGameManager.Instance.ballMovingDown)
            {
                if (paddleName.Contains("bottom"))
                {
                    HandleMovement();
                }
            }
            else
            {
                if (paddleName.Contains("top"))
                {
                    HandleMovement();
                }
            }
        }
        else
        {
            if (!PGameManager.Instance.IsUnset(touchPos)&& startMoving)
            {
                // The target x is the touch point converted to world space, then clamped to the
                // screen bounds.
                var newX = Camera.main.ScreenToWorldPoint(touchPos).x;
                newX = Mathf.Clamp(newX, minX, maxX);
                // 计算新坐标（保持Y轴不变）
                Vector2 newPosition = new Vector2(newX, transform.position.y);

                // Set just before the check, so the move branch runs on every frame while a touch
                // is pending.
                moving = true;
                if (moving)
                {
                    // 平滑移动到目标位置
                    transform.position =
                        Vector2.MoveTowards(transform.position, newPosition, moveSpeed * Time.deltaTime);

                    // 检查是否到达目标位置（使用近似相等判断）
                    if (Vector3.Distance(transform.position, newPosition) < 0.05f)
                    {
                        // MoveTowards never overshoots, so the 0.05 threshold is always reached.
                        // At moveSpeed 15 and 60 fps, each step is 0.25 units.
                        moving = false;
                        startMoving = false;
                        touchPos = new Vector2(float.NaN, float.NaN);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Assumes an orthographic camera, and the bounds are symmetric around world x 0. For
    /// orthographicSize 5 at 1920x1080, the visible width is 17.78; a paddle 2 units wide gets minX
    /// ≈ -7.89 and maxX ≈ 7.89.
    /// </summary>
    void CalculateScreenBounds()
    {
        float paddleWidth = spriteRenderer.bounds.size.x;
        float cameraHeight = Camera.main.orthographicSize * 2f;
        float cameraWidth = cameraHeight * Screen.width / Screen.height;

        minX = -cameraWidth / 2 + paddleWidth / 2;
        maxX = cameraWidth / 2 - paddleWidth / 2;
    }

    void HandleMovement()
    {
        // 基于AddForce的移动
        float input = 0f;
        // When both keys are held, the right key wins because its assignment comes second.
        if (Input.GetKey(leftKey)) input = -1f;
        if (Input.GetKey(rightKey)) input = 1f;

        // 使用MovePosition实现类似AddForce的物理运动
        float newX = transform.position.x + input * moveSpeed * Time.deltaTime;

        // The transform is set directly, at moveSpeed units per second, with x clamped to the
        // computed bounds.
        newX = Mathf.Clamp(newX, minX, maxX);
        transform.position = new Vector2(newX, transform.position.y);
    }

    private bool startMoving = false;
    private bool moving = false;

    /// <summary>
    /// Only stores the target; the movement itself happens in Update on mobile.
    /// </summary>
    public void mobileHandleMovement(Vector2 _touchPos)
    {
        startMoving = true;
        touchPos = _touchPos;
    }

    private void OnRectTransformDimensionsChange()
    {
        CalculateScreenBounds();
    }
}
