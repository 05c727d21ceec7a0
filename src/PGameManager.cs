/*
 * Runs the paddle-ball scene as a singleton. Awake keeps the first instance and destroys the
 * GameObject of any later one. Start schedules the first ball, starts music and places the side
 * walls 30 pixels inside the screen edges. Update tracks whether the current ball is moving down;
 * that flag decides which paddle actionFire moves, and PaddleController reads it to pick the
 * paddle that answers keys. The ball calls addScore and gameOver.
 */
using UnityEngine;

public class PGameManager : RootPlayer
{
    [Header("球体设置")] public GameObject ballPrefab;
    public Transform spawnPoint;

    [Header("游戏设置")] public int maxLives = 3;
    public float respawnDelay = 2f;
    public float initialSpawnDelay = 1f;

    private PBallPhysics2D _currentPBall;
    private int currentLives;
    private bool gameIsActive = true;
    private SpriteRenderer spriteRenderer;
    private float minX;
    private float maxX;
    public GameObject topPaddle, bottomPaddle;
    public bool ballMovingDown;

    public float moveSpeed = 5f;
    public KeyCode leftKey = KeyCode.LeftArrow;
    public KeyCode rightKey = KeyCode.RightArrow;

    public GameObject leftWall,rightWall;

    public static PGameManager Instance { get; private set; }

    public override void Awake()
    {
        base.Awake();
        // base.Awake has already run, even on a duplicate. The return also skips the lives setup.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        currentLives = maxLives;
    }

    public override void Start()
    {
        base.Start();
        // 延迟生成初始球体
        Invoke("SpawnNewBall", initialSpawnDelay);
        // SpawnNewBall is invoked by its string name one second (initialSpawnDelay) after Start,
        // so renaming the method breaks the call silently.
        base.initTimeAndScoreText();
        base.initTopButton(1,false);
        AudioManager.Instance?.PlayMusic(AudioManager.BALL_BKG);
        // 动态计算屏幕边界
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;

        // Pixel margin. On a 1920-pixel-wide screen the walls go at screen x 30 and 1890, at half
        // the screen's height.
        float marginX = 30; // 留像素边距
        
        // 转换为世界坐标
        Vector3 leftPos = Camera.main.ScreenToWorldPoint(new Vector3(marginX, screenHeight/2, 0));
        Vector3 rightPos = Camera.main.ScreenToWorldPoint(new Vector3(screenWidth - marginX, screenHeight/2, 0));
        // z is forced to 0 so the walls stay on the game plane.
        leftPos.z = 0;
        rightPos.z = 0;
        
        leftWall.transform.position = leftPos;
        rightWall.transform.position = rightPos;
    }
    void Update()
    {
        if (_currentPBall != null)
        {
            // A vertical velocity of exactly 0 counts as moving down.
            if (_currentPBall.GetVelocity().y > 0)
            {
                ballMovingDown = false;
            }
            else
            {
                ballMovingDown = true;
            }
        }
    }

    public void SpawnNewBall()
    {
        // Returns without spawning when the game is inactive or the prefab or spawn point is
        // missing.
        if (!gameIsActive || ballPrefab == null || spawnPoint == null)
            return;

        // 实例化球体
        GameObject ballInstance = Instantiate(
            ballPrefab,
            spawnPoint.position,
            Quaternion.identity
        );

        // 获取并配置球体组件
        _currentPBall = ballInstance.GetComponent<PBallPhysics2D>();

        // A prefab without PBallPhysics2D is destroyed; _currentPBall stays null, so Update stops
        // tracking direction.
        if (_currentPBall == null)
        {
            Debug.Log("球体Prefab缺少BallController组件!");
            Destroy(ballInstance);
        }
    }

    private void HandleBallDestroyed()
    {
        if (_currentPBall != null)
        {
            _currentPBall = null;
        }
    }

    public bool BallMovingDown
    {
        get { return ballMovingDown; }
    }

    public void addScore()
    {
        this.score++;
        updateScore();
    }

    public void gameOver()
    {
        if (_currentPBall != null)
        {
            // The ball is deactivated rather than destroyed before the failure dialog is shown.
            _currentPBall.gameObject.SetActive(false);
        }

        showFailedDialog();
    }

    public override void actionFire()
    {
        PaddleController paddle = null;
        // The bottom paddle is moved while the ball is falling and the top paddle otherwise. The
        // base class's touchPos is handed to it.
        if (ballMovingDown)
        {
           paddle =  bottomPaddle.GetComponent<PaddleController>();
        }
        else
        {
            paddle=topPaddle.GetComponent<PaddleController>();
        }

        Debug.Log("0000");
        if (paddle!=null)
        {
            paddle.mobileHandleMovement(touchPos);
        }
        
    }
}
