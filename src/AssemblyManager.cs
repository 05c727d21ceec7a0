/*
 * Animates two objects that slide apart from their start points and back again, and shows a bug
 * sprite while both are returning and close together. Pressing fire while the bug is visible
 * scores a point. Update drives the motion and decides whether the bug is visible, using the
 * movingLeft, movingRight and bugScored flags. actionFire reads and changes that same bug state.
 * Start records the start positions that every swing is measured from, wires up the tab buttons,
 * and begins a once-per-second timeCount call that OnDestroy cancels.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssemblyManager : RootPlayer
{
    [Header("Left Object Settings")]
    public GameObject leftObject;
    [Header("Right Object Settings")]
    public GameObject rightObject;
    public GameObject bugObject;

    private Vector3 leftStartPos;
    private Vector3 rightStartPos;
    private bool objectsOverlapped = false;
    public float leftMoveDistance = 3f;  // 移动距离
    private float leftMoveSpeed = 0.05f;
    public float rightMoveDistance = 3f;  // 移动距离
    private float rightMoveSpeed = 0.05f;
    private bool movingLeft = true;
    private bool movingRight = true;
    private bool bugScored = false;  // the current showing has scored


    private int mTimeCount;
    private int mScoreCount;

    // 透明度控制参数
    private float leftMinAlpha = 0.3f;
    private float leftMaxAlpha = 1f;
    private float rightMinAlpha = 0.3f;
    private float rightMaxAlpha = 1f;



    private Material leftMaterial;
    private Material rightMaterial;
    private Color leftOriginalColor;
    private Color rightOriginalColor;
    bool export = true;

    public Button[] tabButtons;
    int imageIndex = 0;

    public Sprite[] spritesArray;

    /// <summary>
    /// Plays the jump effect on every press but scores only when the bug is visible. Setting
    /// bugScored stops Update from showing the bug again until the objects leave close range.
    /// </summary>
    public override void actionFire()
    {
        AudioManager.Instance?.playEffect(AudioManager.DRAG_JUMP_EFFECT);
        if (bugObject.activeSelf)
        {
            bugObject.SetActive(false);
            bugScored = true;
            mScoreCount++;
            AudioManager.Instance?.playEffect(AudioManager.COIN_EFFECT);
            if (mScoreText != null) { 
                mScoreText.text = mScoreCount.ToString();
            }
        }
    }

    public override void Start()
    {
        base.Start();
        bugObject.SetActive(false);
        // Calls timeCount at once and then every second, until CancelInvoke runs in OnDestroy.
        InvokeRepeating("timeCount", 0, 1);
        leftStartPos = leftObject.transform.position;
        rightStartPos = rightObject.transform.position;

        // 获取材质并保存原始颜色
        Renderer leftRenderer = leftObject.GetComponent<Renderer>();
        Renderer rightRenderer = rightObject.GetComponent<Renderer>();

        if (leftRenderer != null)
        {
            // Reading Renderer.material gives this renderer its own material instance, so
            // OnDestroy destroys leftMaterial and rightMaterial.
            leftMaterial = leftRenderer.material;
            leftOriginalColor = leftMaterial.color;
        }

        if (rightRenderer != null)
        {
            rightMaterial = rightRenderer.material;
            rightOriginalColor = rightMaterial.color;
        }

        AudioManager.Instance?.PlayMusic(AudioManager.CIRCLE_BKG);

        for (int i = 0; i < tabButtons.Length; ++i)
        {
            // Copying i into a new local gives each listener its own index. A lambda that captured
            // the loop variable itself would see its final value, tabButtons.Length.
            int index = i;
            tabButtons[i].onClick.AddListener(() => OnButtonClick(index));
        }

        initTimeAndScoreText();
        initTopButton(1, false);
    }

    void OnButtonClick(int index)
    {
        if (index == 0)
        {
            export = false;
        }
        else if (index == 1)
        {
            imageIndex++;
            changeImage();
        }
    }

    void Update()
    {
        if (objectsOverlapped) return;

        // 左边物体移动
        if (movingLeft)
        {
            // Translate moves in the object's local space. At speed 0.05 per second, the default
            // 3-unit distance takes about 60 seconds each way.
            leftObject.transform.Translate(Vector3.left * leftMoveSpeed * Time.deltaTime);

            if (Vector3.Distance(leftObject.transform.position, leftStartPos) >= leftMoveDistance)
            {
                movingLeft = false;
            }
        }
        else
        {
            leftObject.transform.Translate(Vector3.right * leftMoveSpeed * Time.deltaTime);

            // The return leg ends within 0.1 of the start because per-frame steps rarely land
            // exactly on the start point.
            if (Vector3.Distance(leftObject.transform.position, leftStartPos) <= 0.1f)
            {
                movingLeft = true;
            }
        }

        // 右边物体移动
        if (movingRight)
        {
            rightObject.transform.Translate(Vector3.right * rightMoveSpeed * Time.deltaTime);

            if (Vector3.Distance(rightObject.transform.position, rightStartPos) >= rightMoveDistance)
            {
                movingRight = false;
            }
        }
        else
        {
            rightObject.transform.Translate(Vector3.left * rightMoveSpeed * Time.deltaTime);

            if (Vector3.Distance(rightObject.transform.position, rightStartPos) <= 0.1f)
            {
                movingRight = true;
            }
        }

        // When both flags are false, both objects are on their return leg and moving toward each
        // other.
        if (movingLeft == false && movingRight == false)
        {
            float distance = Vector3.Distance(rightObject.transform.position, leftObject.transform.position);
            if (distance <= 1 && distance >= 0.2)
            {
                SpriteRenderer spriteRenderer = bugObject.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    // Random.Range(0, 4) yields 0 to 3, so 0 and 2 pick blue and 1 and 3 pick red.
                    // The sprite is chosen again on every frame spent in range.
                    if (Random.Range(0, 4) % 2 ==0 )
                    {
                        spriteRenderer.sprite = Resources.Load<Sprite>("game/circle_bug_blue");
                    }
                    else
                    {
                        spriteRenderer.sprite = Resources.Load<Sprite>("game/circle_bug_red");
                    }
                }
                // Once the bug is scored it stays hidden for the rest of this window. bugScored is
                // cleared only when the distance leaves the 0.2 to 1 band or either object starts
                // moving outward again.
                bugObject.SetActive(!bugScored);
            }
            else
            {
                bugObject.SetActive(false);
                bugScored = false;
            }
        }
        else
        {
            bugObject.SetActive(false);
            bugScored = false;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // 销毁材质实例，避免内存泄漏
        if (leftMaterial != null)
        {
            Destroy(leftMaterial);
        }
        if (rightMaterial != null)
        {
            Destroy(rightMaterial);
        }

        CancelInvoke();
    }

    void changeImage()
    {
        // spritesArray holds left/right pairs. With 6 sprites there are 3 pairs, so imageIndex 4
        // gives pair 1, which is sprites 2 and 3.
        int index = imageIndex % (spritesArray.Length/2);
        // 获取并更新 cube1 的精灵
        SpriteRenderer cube1SpriteRenderer = leftObject.GetComponent<SpriteRenderer>();
        if (cube1SpriteRenderer != null)
        {
            cube1SpriteRenderer.sprite = spritesArray[index * 2];
        }

        // 获取并更新 cube2 的精灵
        SpriteRenderer cube2SpriteRenderer = rightObject.GetComponent<SpriteRenderer>();
        if (cube2SpriteRenderer != null)
        {
            cube2SpriteRenderer.sprite = spritesArray[index * 2 + 1];
        }
    }
}
