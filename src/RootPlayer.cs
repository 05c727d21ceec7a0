/*
 * The base class of the games and menus. Awake attaches an InputControl that calls the virtual
 * move and fire methods, which subclasses override. Timing starts with startCountTimer; timeCount
 * then runs each second and adds that second to today's playTime in the saved GameData. The
 * dialogs and buttons are built at runtime on the scene's first Canvas. Buttons reload scenes,
 * open links or store an ignored update version.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 所有游戏和菜单的基类：输入、分数与时间、顶部按钮、音效、对话框
/// </summary>
public class RootPlayer : MonoBehaviour
{
    public int score;
    public TextMeshProUGUI mScoreText;
    public TextMeshProUGUI mTimeText;
    // NaN 表示没有待处理的触摸
    public Vector2 touchPos = new Vector2(float.NaN, float.NaN);
    public InputControl inputControl;
    private int mPlaySeconds;

    public bool isMobile => Application.isMobilePlatform;

    // 今天在 GameData.playData 中的键
    public string playKey => DateTime.Now.ToString("yyyy-MM-dd");

    /// <summary>
    /// Subclasses that override Awake must call base.Awake, or they get no InputControl.
    /// </summary>
    public virtual void Awake()
    {
        inputControl = gameObject.AddComponent<InputControl>();
        inputControl.player = this;
    }

    public virtual void Start() { }
    public virtual void OnEnable() { }
    public virtual void OnDisable() { }
    public virtual void Update() { }
    public virtual void OnDestroy() { }

    public virtual void actionFire() { }
    public virtual void MoveLeft() { }
    public virtual void MoveRight() { }
    public virtual void MoveUp() { }
    public virtual void MoveDown() { }

    public virtual void updateScore()
    {
        if (mScoreText != null)
        {
            mScoreText.text = score.ToString();
        }
    }

    public bool IsUnset(Vector2 v)
    {
        return float.IsNaN(v.x) || float.IsNaN(v.y);
    }

    public void initTimeAndScoreText()
    {
        mTimeText = CreateUi("TimeText", new Vector2(0, 1), new Vector2(120, -40), new Vector2(200, 60), typeof(TextMeshProUGUI))
            .GetComponent<TextMeshProUGUI>();
        // The time text shows the seconds counted so far, so a second call keeps the current
        // count.
        mTimeText.text = FormatTime(mPlaySeconds);
        mScoreText = CreateUi("ScoreText", new Vector2(1, 1), new Vector2(-120, -40), new Vector2(200, 60), typeof(TextMeshProUGUI))
            .GetComponent<TextMeshProUGUI>();
        mScoreText.text = score.ToString();
    }

    public void startCountTimer()
    {
        // The IsInvoking check stops a second call from scheduling a second timer, which would
        // count each second twice.
        if (!IsInvoking("timeCount"))
        {
            InvokeRepeating("timeCount", 1, 1);
        }
    }

    /// <summary>
    /// 每秒一次：显示已玩时间，并把这一秒记入今天的 playTime
    /// </summary>
    public void timeCount()
    {
        mPlaySeconds++;
        if (mTimeText != null)
        {
            mTimeText.text = FormatTime(mPlaySeconds);
        }
        // Each tick loads, changes and saves the whole file. Without a DataManager the display
        // still counts but nothing is stored.
        GameData gameData = DataManager.Instance?.LoadGame();
        if (gameData != null)
        {
            // The first tick of a new day creates that day's entry; after midnight the ticks go to
            // the new date.
            if (!gameData.playData.TryGetValue(playKey, out GamePlayData playData))
            {
                playData = new GamePlayData();
                gameData.playData[playKey] = playData;
            }
            playData.playTime++;
            DataManager.Instance.SaveGame(gameData);
        }
    }

    static string FormatTime(int seconds)
    {
        // Minutes and seconds use two digits each: 125 gives "02:05". Minutes can exceed two
        // digits, so 6000 gives "100:00".
        return $"{seconds / 60:00}:{seconds % 60:00}";
    }

    /// <summary>
    /// 0：菜单的退出按钮；1：游戏的返回按钮（回到 GameMenu）
    /// </summary>
    public void initTopButton(int type, bool b)
    {
        // Type 0 puts a quit button top right; type 1 puts a back button top left. Any other type
        // adds nothing.
        if (type == 0)
        {
            CreateButton("quit", "退出", null, new Vector2(1, 1), new Vector2(-100, -40), Application.Quit);
        }
        else if (type == 1)
        {
            CreateButton("back", "返回", null, new Vector2(0, 1), new Vector2(100, -110), () => SceneManager.LoadScene("GameMenu"));
        }
    }

    public void playSuccessAudio(bool b)
    {
        AudioManager.Instance?.playEffect(AudioManager.SUCCESS_EFFECT);
    }

    public void playFailedAudio()
    {
        AudioManager.Instance?.playEffect(AudioManager.FAILED_EFFECT);
    }

    /// <summary>
    /// 游戏结束：重新开始会重新加载当前场景
    /// </summary>
    public void showFailedDialog()
    {
        Transform dialog = CreateDialog("FailedDialog", "游戏结束");
        // Reloading the active scene creates a fresh player, so score and play seconds start from
        // zero.
        CreateButton("restart", "重新开始", dialog, Vector2.one * 0.5f, new Vector2(0, -80),
            () => SceneManager.LoadScene(SceneManager.GetActiveScene().name));
    }

    public void showTrainFinishDialog()
    {
        Transform dialog = CreateDialog("TrainFinishDialog", "今天的30分钟训练已完成");
        CreateButton("close", "确定", dialog, Vector2.one * 0.5f, new Vector2(0, -80), () => Destroy(dialog.gameObject));
    }

    public void showUpdateDialog(Data data)
    {
        Transform dialog = CreateDialog("UpdateDialog", data.message);
        CreateButton("update", "更新", dialog, Vector2.one * 0.5f, new Vector2(-120, -80), () => Application.OpenURL(data.url));
        // The ignore button is offered only when forceUpdate is 0. The update button opens
        // data.url and leaves the dialog open.
        if (data.forceUpdate == 0)
        {
            CreateButton("ignore", "忽略", dialog, Vector2.one * 0.5f, new Vector2(120, -80), () =>
            {
                GameData gameData = DataManager.Instance?.LoadGame();
                if (gameData != null)
                {
                    // The ignored version is stored as the string form of data.code.
                    gameData.ignoreVersion = data.code.ToString();
                    DataManager.Instance.SaveGame(gameData);
                }
                Destroy(dialog.gameObject);
            });
        }
    }

    Transform CreateDialog(string name, string message)
    {
        GameObject dialog = CreateUi(name, new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(800, 400), typeof(Image));
        // The message sits 60 above the dialog centre, and the dialog buttons sit 80 below it.
        GameObject text = CreateUi("Message", Vector2.one * 0.5f, new Vector2(0, 60), new Vector2(700, 120), typeof(TextMeshProUGUI));
        text.transform.SetParent(dialog.transform, false);
        text.GetComponent<TextMeshProUGUI>().text = message;
        return dialog.transform;
    }

    void CreateButton(string name, string label, Transform parent, Vector2 anchor, Vector2 anchoredPos, UnityEngine.Events.UnityAction callback)
    {
        GameObject buttonObj = CreateUi(name, anchor, anchoredPos, new Vector2(200, 70), typeof(Image), typeof(Button));
        // A button without a parent stays directly on the canvas.
        if (parent != null)
        {
            buttonObj.transform.SetParent(parent, false);
        }
        GameObject text = CreateUi("Text", Vector2.one * 0.5f, Vector2.zero, new Vector2(200, 70), typeof(TextMeshProUGUI));
        text.transform.SetParent(buttonObj.transform, false);
        text.GetComponent<TextMeshProUGUI>().text = label;
        buttonObj.GetComponent<Button>().onClick.AddListener(callback);
    }

    /// <summary>
    /// 在场景的 Canvas 上创建一个 UI 物体，anchor 同时作为 anchorMin/anchorMax
    /// </summary>
    GameObject CreateUi(string name, Vector2 anchor, Vector2 anchoredPos, Vector2 size, params Type[] components)
    {
        GameObject obj = new GameObject(name, typeof(RectTransform), typeof(CanvasRenderer));
        // With no Canvas in the scene the object stays a root object.
        Canvas canvas = FindObjectOfType<Canvas>();
        if (canvas != null)
        {
            obj.transform.SetParent(canvas.transform, false);
        }
        foreach (Type t in components)
        {
            obj.AddComponent(t);
        }
        RectTransform rt = obj.GetComponent<RectTransform>();
        // Equal anchors make a point anchor, so sizeDelta is the actual size and anchoredPosition
        // is an offset from that point.
        rt.anchorMin = anchor;
        rt.anchorMax = anchor;
        rt.sizeDelta = size;
        rt.anchoredPosition = anchoredPos;
        return obj;
    }
}
