/*
 * Moves one shared highlight circle onto a candidate object and sizes it to fit. Each Space press
 * selects the next candidate, wrapping back to the first.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectionManager : MonoBehaviour
{
    public List<GameObject> candidates; // 候选圆
    public GameObject currentCircle;    // 选中的圆

    int index = 0;
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // The modulo wraps the counter, so with 3 candidates the presses select 0, 1, 2, 0.
            // The candidates list must not be empty.
            var go = candidates[index % candidates.Count];
            Select(go, Color.gray, 0.8f);
            index++;
        }
    }

    public void Select(GameObject go, Color color, float width)
    {
        currentCircle.transform.SetParent(go.transform, false);

        // 设置位置
        currentCircle.transform.localPosition = Vector3.zero;
        SmoothCircle smoothCircle = currentCircle.GetComponent<SmoothCircle>();
        smoothCircle.lineColor = color;
        smoothCircle.lineWidth = width;

        // 自动检测物体类型
        SpriteRenderer spriteRenderer = go.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            // 精灵
            Bounds spriteBounds = spriteRenderer.bounds;

            // 1. 获取物体的缩放
            Vector3 scale = go.transform.lossyScale;

            // 2. 获取物体在X、Y方向上各点的半径
            float xPlusHalfWidth = spriteBounds.extents.x;
            float yPlusHalfHeight = spriteBounds.extents.y;

            // 3. 考虑缩放因素
            float xRadius = Mathf.Max(xPlusHalfWidth, yPlusHalfHeight);  // X方向的基础半径
            float scaleFactor = Mathf.Max(scale.x, scale.y);  // 取最大的缩放因子

            // 调整半径
            float adjustedRadius = xRadius / scaleFactor;

            // 4. 最小半径限制
            adjustedRadius = Mathf.Max(adjustedRadius, 0.1f);
            smoothCircle.radius = adjustedRadius * 1.15f + width * 0.5f;
            smoothCircle.CreateCircle();
        }
    }
}
