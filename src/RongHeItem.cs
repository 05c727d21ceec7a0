/*
 * A two-layer item for the fusion games whose top layer swings along local x.
 */
using UnityEngine;

/// <summary>
/// 融合游戏的双层物体：两层各一个 SpriteRenderer（红/蓝），上层在 0 与 boundary 之间来回漂移
/// </summary>
public class RongHeItem : MonoBehaviour
{
    public SpriteRenderer topLayer;
    public SpriteRenderer bottomLayer;
    public float moveSpeed = 0.1f;
    public float boundary;

    /// <summary>
    /// true while the top layer moves toward boundary, false while it returns to 0.
    /// </summary>
    private bool movingOut = true;

    /// <summary>
    /// 两层显示同一张图
    /// </summary>
    public void initData(string path)
    {
        initData(path, path);
    }

    public void initData(string top, string bottom)
    {
        topLayer.sprite = Resources.Load<Sprite>(top);
        bottomLayer.sprite = Resources.Load<Sprite>(bottom);
    }

    void Update()
    {
        // A boundary of 0 keeps the top layer still.
        if (boundary == 0) return;
        Vector3 p = topLayer.transform.localPosition;
        float target = movingOut ? boundary : 0f;
        p.x = Mathf.MoveTowards(p.x, target, moveSpeed * Time.deltaTime);
        // MoveTowards returns exactly the target when within reach, so the equality flips the
        // direction. With boundary 0.5 and speed 0.1, each leg takes 5 seconds.
        if (p.x == target) movingOut = !movingOut;
        topLayer.transform.localPosition = p;
    }
}
