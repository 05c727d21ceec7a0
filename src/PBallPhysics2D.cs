/*
 * Drives a bouncing ball. Start gives its CircleCollider2D a new bouncy, low-friction material and
 * launches it in a random diagonal direction. Update records the velocity and keeps speed between
 * minSpeed and maxSpeed. A collision reflects the recorded velocity and scores through
 * PGameManager when the other object's name contains "top" or "bottom". Any trigger contact ends
 * the game.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class PBallPhysics2D : MonoBehaviour
{
    [Header("Physics Settings")]
    public float initialSpeed = 5f;

    public float minSpeed = 3f;
    public float maxSpeed = 15f;

    [Header("Bounce Settings")] [Range(0.1f, 0.99f)]
    public float bounciness = 0.9f;

    private Rigidbody2D rb;
    /// <summary>
    /// Filled in each Update; collision handling reflects this recorded velocity instead of the one
    /// physics has already changed.
    /// </summary>
    private Vector2 lastFrameVelocity;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        // 设置物理材质确保完美弹性碰撞
        CircleCollider2D collider = GetComponent<CircleCollider2D>();
        if (collider != null)
        {
            PhysicsMaterial2D material = new PhysicsMaterial2D();
            material.bounciness = bounciness;
            material.friction = 0.05f; // 低摩擦保持速度
            collider.sharedMaterial = material;
        }

        // 随机初始方向
        LaunchBall();
    }

    private void LaunchBall()
    {
        // The base range is 30–60°, and each coin flip adds 90°. Results fall in 30–60°, 120–150°
        // or 210–240°, with chances of 25%, 50% and 25%. For example, 45 + 90 + 90 = 225°, which
        // points down-left.
        float randomAngle = UnityEngine.Random.Range(30f, 60f);
        if (UnityEngine.Random.value > 0.5f)
            randomAngle += 90f;
        if (UnityEngine.Random.value > 0.5f)
            randomAngle += 90f;
        Vector2 direction = new Vector2(
            Mathf.Cos(randomAngle * Mathf.Deg2Rad),
            Mathf.Sin(randomAngle * Mathf.Deg2Rad)
        );

        rb.velocity = direction.normalized * initialSpeed;
    }

    void Update()
    {
        // 每帧更新最后速度用于碰撞计算
        lastFrameVelocity = rb.velocity;

        // 速度限制保持游戏体验一致
        if (rb.velocity.magnitude < minSpeed)
        {
            // A zero velocity normalizes to zero, so a ball that has fully stopped stays stopped.
            rb.velocity = rb.velocity.normalized * minSpeed;
        }
        else if (rb.velocity.magnitude > maxSpeed)
        {
            rb.velocity = rb.velocity.normalized * maxSpeed;
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // 使用碰撞前的速度计算反射
        float currentSpeed = lastFrameVelocity.magnitude;

        // 直接应用反射公式（保持速度方向）
        Vector2 reflectDirection = Vector2.Reflect(lastFrameVelocity.normalized, collision.contacts[0].normal);

        // 保持碰撞前的速度值
        rb.velocity = reflectDirection * Mathf.Max(currentSpeed, minSpeed);
        // Scores only on objects whose name contains "top" or "bottom"; the side walls only bounce
        // the ball.
        Debug.Log(String.Format("Collided with {0} at speed: {1}", collision.gameObject.name, currentSpeed));
        if (collision.gameObject.name.Contains("top") || collision.gameObject.name.Contains("bottom"))
        {
            PGameManager.Instance.addScore();
            AudioManager.Instance?.playEffect(AudioManager.BALL_EFFECT);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        PGameManager.Instance.gameOver();
    }

    // 调试用速度显示
    public Vector2 GetVelocity()
    {
        return rb.velocity; // Unity 2023+使用linearVelocity
    }
}
