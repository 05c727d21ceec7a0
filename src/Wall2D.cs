/*
 * Makes its BoxCollider2D solid (non-trigger) and gives it a new frictionless material with
 * wallBounciness at Start, so the ball rebounds without losing speed.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class Wall2D : MonoBehaviour
{
    [Range(0.1f, 1f)]
    public float wallBounciness = 1f;

    void Start()
    {
        BoxCollider2D collider = GetComponent<BoxCollider2D>();
        // 设置为高反弹材质
       collider.isTrigger = false; // 必须设置为非触发器
       PhysicsMaterial2D material = new PhysicsMaterial2D();
        material.bounciness = wallBounciness;
        material.friction = 0f; // 无摩擦防止速度损失
        collider.sharedMaterial = material;
    }
}
