/*
 * Builds a horizontally paged game menu. Awake reads the game list from the "game" resource into
 * rootData, labels the tab buttons and sizes the scroll content. Start then creates one
 * viewport-wide panel per entry and hands each panel its gameList. Clicking tab i animates the
 * indicator under that button and scrolls the content to x = -viewport width × i, which puts panel
 * i in view. The selected tab is saved to PlayerPrefs on disable, restored in the next Awake and
 * re-applied 0.2 s after each enable. The menu also shows a dialog after long play and answers
 * update notices from NetWorkManager.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using script.utils;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GameItemInfo
{
    public string scene;
    public string icon;
    public int type;
    public int width;
}

[System.Serializable]
public class GameRoot
{
    public List<GameItem> game;
}

public class GameMenuManager : RootPlayer
{
    public RectTransform content;                     // 设置
    public ScrollRect scrollRect;         // 设置
    public Button[] tabButtons;
    public GameObject itemPrefab;
    /// <summary>
    /// PlayerPrefs key under which the selected tab index persists between sessions.
    /// </summary>
    private string key = "TabIndex";

    // === 指示器（UI子物体） ===
    public RectTransform indicator;                // 设置，指示器RectTransform
    public float duration = 0.3f;                  // 动画时间
    private Coroutine indicatorCoroutine;          // 正在动画的协程
    private Coroutine scrollCoroutine;
    private GameRoot rootData;
    /// <summary>
    /// Index of the selected tab; SmoothScrollCoroutine also reads it as the page offset to clamp
    /// to, so it is set before the scroll starts.
    /// </summary>
    private int tabIndex;
    /// <summary>
    /// Viewport width captured in Awake; one page of scrolling equals this width.
    /// </summary>
    private float screenWidth;

    public override void Awake()
    {
        base.Awake();
        string deviceId = DeviceFingerprint.GetDeviceId();
        Debug.Log($"id = {deviceId}");
        initCrashPlugin();
        scrollRect.horizontal = true;
        scrollRect.vertical = false;
        // Restored here because Unity runs OnEnable right after Awake, and OnEnable re-selects
        // this tab.
        tabIndex = PlayerPrefs.GetInt(key, 0);
        for (int i = 0; i < tabButtons.Length; i++)
        {
            // Copied per iteration so each listener captures its own index and not the loop
            // variable's final value.
            int index = i;
            tabButtons[i].onClick.AddListener(() => { OnButtonClick(index); });
        }

        TextAsset jsonFile = Resources.Load<TextAsset>("game");

        if (jsonFile == null)
        {
            Debug.Log("不能找到 JSON 文件：game.json");
            return;
        }

        rootData = JsonConvert.DeserializeObject<GameRoot>(jsonFile.text);

        if (rootData == null)
        {
            return;
        }

        // Button i gets the name of game entry i; buttons and entries are matched by position.
        for (int i = 0; i < rootData.game.Count; i++)
        {
            var text = tabButtons[i].GetComponentInChildren<TMPro.TextMeshProUGUI>();
            if (text != null)
            {
                text.text = rootData.game[i].name;
            }
        }

        RectTransform viewport = scrollRect.viewport;
        screenWidth = viewport.rect.width;
        SetPageCountWidth(rootData.game.Count);
        CursorIdleManager.Instance?.ShowCursorExternally();
    }

    private void OnEnable()
    {
        Debug.Log("tabIndex = " + tabIndex);
        GameData gameData = DataManager.Instance?.LoadGame();
        if (gameData != null)
        {
            if (gameData.playData != null)
            {
                if (gameData.playData.ContainsKey(playKey))
                {
                    GamePlayData playData = gameData.playData[playKey];
                    Debug.Log("==========================" + playData.playTime);
                    // The dialog appears once the stored playTime for playKey exceeds 30 × 60 =
                    // 1800.
                    if (playData.playTime > 30 * 60)
                    {
                        showTrainFinishDialog();
                    }
                }
            }
        }

        // Delayed 0.2 s so that, on the first enable, Start has already built the panels before
        // the saved tab is scrolled to.
        StartCoroutine(DelayChangeTab(0.2f));
    }

    IEnumerator DelayChangeTab(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        OnButtonClick(tabIndex);
    }

    public override void Start()
    {
        base.Start();
        LoadPanelsFromResources();
        initTopButton(0, false);
        AudioManager.Instance?.PlayMusic(AudioManager.MAIN_BKG);
        if (NetWorkManager.Instance != null)
            NetWorkManager.Instance.OnUpdate += HandleUpdate;
    }

    private void OnButtonClick(int index, bool animation = true)
    {
        Debug.Log("index = " + index);
        tabIndex = index;
        RectTransform t = tabButtons[index].GetComponent<RectTransform>();
        if (indicatorCoroutine != null)
        {
            StopCoroutine(indicatorCoroutine);
        }

        // With animation false, the first frame's elapsed time already passes the 0.001 duration,
        // so the indicator lands on the button in one step.
        float tempDuration = duration;
        if (!animation)
        {
            tempDuration = 0.001f;
        }

        indicatorCoroutine = StartCoroutine(AnimateIndicator(t, tempDuration));
        tabIndex = index;
        // Page i starts at x = i × viewport width inside the content, so moving the content to
        // -screenWidth × i shows it; e.g. width 1920 and tab 2 give -3840.
        ScrollTo(new Vector2(-screenWidth * index, 0), 0.5f);
    }

    /// <summary>
    /// 设置 Content 支持 count 页横向滑动（总宽度 = count * viewport 宽度）
    /// </summary>
    public void SetPageCountWidth(int count)
    {
        RectTransform viewport = scrollRect.viewport;
        // e.g. 3 entries in a 1920-wide viewport give 5760; the x reset below returns the view to
        // the first page.
        float totalWidth = viewport.rect.width * count;
        content.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalWidth);
        content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, viewport.rect.height);
        content.anchoredPosition = new Vector2(0f, content.anchoredPosition.y);
    }

    private void LoadPanelsFromResources()
    {
        RectTransform content = scrollRect.content;
        RectTransform viewport = scrollRect.viewport;

        float viewportWidth = viewport.rect.width;
        float viewportHeight = viewport.rect.height;

        // Anchoring the content and every panel at the top-left (Vector2.up is (0,1)) makes
        // anchoredPosition a plain offset from that corner, which the page arithmetic relies on.
        content.anchorMin = Vector2.up;
        content.anchorMax = Vector2.up;
        content.pivot = Vector2.up;
        content.anchoredPosition = Vector2.zero;
        content.sizeDelta = new Vector2(viewportWidth * rootData.game.Count, viewportHeight);

        Color[] colors = { Color.white, Color.black, Color.green, Color.gray };
        Color color;
        ColorUtility.TryParseHtmlString("#00FFBA04", out color);
        for (int i = 0; i < rootData.game.Count; i++)
        {
            var panelObject = Instantiate(itemPrefab, this.content);
            var panel = panelObject.GetComponent<RectTransform>();
            panel.GetComponent<Image>();
            // Re-parented under the scroll rect's content with worldPositionStays false, so the
            // local size and position set below apply as written.
            panel.SetParent(content, false);
            panel.localScale = Vector3.one;
            panel.anchorMin = Vector2.up;
            panel.anchorMax = Vector2.up;
            panel.pivot = Vector2.up;
            panel.sizeDelta = new Vector2(viewportWidth, viewportHeight);
            // Panel i sits at i × viewportWidth, e.g. 3840 for i = 2 with a 1920 viewport, the
            // same offset OnButtonClick scrolls to.
            panel.anchoredPosition = new Vector2(i * viewportWidth, 0f);
            var panelMngr = panelObject.GetComponent<MenuPanelItemManager>();
            if (panelMngr != null)
            {
                // Assigned before the panel's own Start runs, and that Start reads the list to
                // build its grid.
                panelMngr.gameList= rootData.game[i].gameList;
            }
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(content);
    }

    public void ScrollTo(Vector2 targetPos, float duration = 0.5f)
    {
        // Stopping the running scroll lets a new click take over from the current position, so two
        // coroutines never write the content at once.
        if (scrollCoroutine != null)
        {
            StopCoroutine(scrollCoroutine);
        }

        scrollCoroutine = StartCoroutine(SmoothScrollCoroutine(targetPos, duration));
    }

    private IEnumerator SmoothScrollCoroutine(Vector2 target, float duration)
    {
        float elapsed = 0f;
        // Start and distance are read once, so the move is linear from wherever the content stood
        // when the click arrived.
        float distance = target.x - scrollRect.content.anchoredPosition.x;
        float start = scrollRect.content.anchoredPosition.x;
        while (elapsed < duration)
        {
            // Unscaled time keeps the scroll moving even when Time.timeScale is zero.
            elapsed += Time.unscaledDeltaTime;
            float x = start + distance * Mathf.Clamp01(elapsed / duration);
            // The clamped fraction keeps x within the move; the cap also snaps it to the exact
            // page offset on moves to a higher tab, where x decreases.
            if (x <= -screenWidth * tabIndex)
            {
                x = -screenWidth * tabIndex;
            }

            scrollRect.content.anchoredPosition = new Vector2(x, 0);
            yield return null;
        }
    }
    
    IEnumerator AnimateIndicator(RectTransform target, float duration = 0.3f)
    {
        // Only x and width change; the indicator keeps its own y.
        Vector2 startPos = indicator.anchoredPosition;
        float startW = indicator.sizeDelta.x;

        Vector2 endPos = new Vector2(target.anchoredPosition.x, indicator.anchoredPosition.y);
        float endW = target.sizeDelta.x;

        float elapsed = 0f;
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / duration); // 0 ~ 1
            t = Mathf.SmoothStep(0f, 1f, t); // 使用平滑插值

            float x = Mathf.Lerp(startPos.x, endPos.x, t);
            float w = Mathf.Lerp(startW, endW, t);

            indicator.anchoredPosition = new Vector2(x, indicator.anchoredPosition.y);
            indicator.sizeDelta = new Vector2(w, indicator.sizeDelta.y);

            yield return null;
        }

        // 最后确保赋到位
        indicator.anchoredPosition = endPos;
        indicator.sizeDelta = new Vector2(endW, indicator.sizeDelta.y);
    }

    private void OnDisable()
    {
        // Saved at once so the tab survives the app closing, not only a scene change.
        PlayerPrefs.SetInt(key, tabIndex);
        PlayerPrefs.Save();
    }

    private void initCrashPlugin()
    {
        // Creates the logger only when none exists, so re-entering this menu adds no duplicate.
        if (CrashLogger.Instance == null)
            new GameObject("CrashLogger", typeof(CrashLogger));
    }

    private void HandleUpdate(Data data)
    {
        if (data != null)
        {
            var gameData = DataManager.Instance?.LoadGame();
            if (gameData != null)
            {
                // The dialog is skipped only when the saved ignoreVersion matches the notice code
                // as text and forceUpdate is 0; e.g. ignoreVersion "12" with code 12 and
                // forceUpdate 1 still shows it.
                if (gameData.ignoreVersion.Equals(data.code.ToString() ?? ""))
                {
                    if (data.forceUpdate == 0)
                    {
                        return;
                    }
                }
            }
            showUpdateDialog(data);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the handler added in Start so NetWorkManager stops calling into this destroyed
        // menu.
        if (NetWorkManager.Instance != null)
            NetWorkManager.Instance.OnUpdate -= HandleUpdate;
    }
}
