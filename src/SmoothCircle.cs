/*
 * Sets this object's LineRenderer to 64 local-space points evenly spaced on a circle of the given
 * radius in the XY plane, and loop joins the last point to the first.
 */
using UnityEngine;

/// <summary>
/// 在本物体的 LineRenderer 上画一个闭合圆环
/// </summary>
public class SmoothCircle : MonoBehaviour
{
    public Color lineColor = Color.white;
    public float lineWidth = 0.1f;
    public float radius = 1f;
    private const int segments = 64;

    public void CreateCircle()
    {
        LineRenderer lr = GetComponent<LineRenderer>();
        lr.useWorldSpace = false;
        lr.loop = true;
        lr.startWidth = lr.endWidth = lineWidth;
        lr.startColor = lr.endColor = lineColor;
        lr.positionCount = segments;
        for (int i = 0; i < segments; i++)
        {
            // Each step is 5.625°, so i = 16 gives 90° and the point (0, radius).
            float angle = i * 360f / segments * Mathf.Deg2Rad;
            lr.SetPosition(i, new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0));
        }
    }
}
