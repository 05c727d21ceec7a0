/*
 * Runs the main menu. Start plays the menu music, hides the settings dialog and connects every
 * button in buttons to one dispatcher keyed by the button's GameObject name. The dispatcher either
 * loads a scene, stores a game-type constant under Constants.HUMAN_TYPE in PlayerPrefs before
 * loading, quits, or opens settings. OnEnable restores the ScrollRect's vertical position one
 * frame late, and OnDisable saves it to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using script.utils;
using UnityEngine.EventSystems;
using System.Collections;

public class MainMenu : RootPlayer
{
    public UnityEngine.UIElements.ScrollView scrollView;
    public GameObject mSettingDialog;
    public Button[] buttons;
    public ScrollRect scrollRect;

    private void Awake()
    {
    }

    public override void Start()
    {
        base.Start();

        AudioManager.Instance?.PlayMusic(AudioManager.MAIN_BKG);
        if (mSettingDialog!=null)
        {
            mSettingDialog.SetActive(false);    
        }
        // Each listener reads buttons[index].name at click time, so renaming a button's GameObject
        // changes which branch it triggers.
        for (int i = 0; i < buttons.Length; i++)
        {
            // A for loop has a single i for all iterations. Without this copy, every listener
            // would see i == buttons.Length after the loop and index out of range.
            int index = i; // 用于闭包捕获
            buttons[i].onClick.AddListener(() => OnButtonClick(buttons[index].name));
        }

        base.initTopButton(0, false);
    }

    /// <summary>
    /// Exact, case-sensitive matches; a name that matches no branch does nothing. The Red, Blue and
    /// Two variants load the same scene and differ only in the int stored.
    /// </summary>
    private void OnButtonClick(string name)
    {
        if (name.Equals("DragonRed"))
        {
            // Written before LoadScene, so the value is already in PlayerPrefs when the next scene
            // starts.
            PlayerPrefs.SetInt(Constants.HUMAN_TYPE, Constants.GAME_RED);
            SceneManager.LoadScene("DinoScene");
        }else if (name.Equals("DragonBlue"))
        {
            PlayerPrefs.SetInt(Constants.HUMAN_TYPE, Constants.GAME_BLUE);
            SceneManager.LoadScene("DinoScene");
        }else if (name.Equals("DragonTwo"))
        {
            PlayerPrefs.SetInt(Constants.HUMAN_TYPE, Constants.GAME_TWO);
            SceneManager.LoadScene("DinoScene");
        }else if (name.Equals("bee"))
        {
            SceneManager.LoadScene("Bee");
        }else if (name.Equals("HumanRed"))
        {
            PlayerPrefs.SetInt(Constants.HUMAN_TYPE, Constants.GAME_RED);
            SceneManager.LoadScene("HumanRun");
        }else if (name.Equals("HumanBlue"))
        {
            PlayerPrefs.SetInt(Constants.HUMAN_TYPE, Constants.GAME_BLUE);
            SceneManager.LoadScene("HumanRun");
        }else if (name.Equals("HumanTwo"))
        {
            PlayerPrefs.SetInt(Constants.HUMAN_TYPE, Constants.GAME_TWO);
            SceneManager.LoadScene("HumanRun");
        }else 
        if (name.Equals("VisionRed"))
        {
            PlayerPrefs.SetInt(Constants.HUMAN_TYPE, Constants.GAME_RED);
            SceneManager.LoadScene("VisionScene", LoadSceneMode.Single);
        }
        else if (name.Equals("VisionBlue"))
        {
            PlayerPrefs.SetInt(Constants.HUMAN_TYPE, Constants.GAME_BLUE);
            SceneManager.LoadScene("VisionScene", LoadSceneMode.Single);
        }
        else if (name.Equals("Assembly"))
        {
            SceneManager.LoadScene("AssemblyScene");
        }
        else if (name.Equals("Traffic"))
        {
            SceneManager.LoadScene("TrafficScene");
        }
        else if (name.Equals("word"))
        {
            SceneManager.LoadScene("WordScene");
        }else if (name.Equals("anim"))
        {
            SceneManager.LoadScene("LinkScene");
        }else if (name.Equals("tank"))
        {
            SceneManager.LoadScene("ShootCircle");
        }else if (name.Equals("tword"))
        {
            SceneManager.LoadScene("TWordScene");
        }else if (name.Equals("quit") || name.Equals("appquit"))
        {
            quitClicked();
        }else if (name.Equals("setting"))
        {
            showSettting();
        }else if (name.Equals("clothes"))
        {
            SceneManager.LoadScene("ClothesScene");
        }else if (name.Equals("pingpang"))
        {
            SceneManager.LoadScene("BallScene");
        }
    }
    
    /// <summary>
    /// Reads the name of the object that received the press and handles only "quit" and "setting".
    /// </summary>
    private void OnImageClicked(PointerEventData eventData)
    {
       var str =  eventData.pointerPress.GetComponent<Image>().gameObject.name;
       if (str.Equals("quit"))
       {
           quitClicked();
       } else if (str.Equals("setting"))
       {
           showSettting();
       }
    }

    private void Update()
    {
        
    }

    /// <summary>
    /// 实现退出游戏
    /// </summary>
    public void quitClicked()
    {
        Application.Quit();
    }
    
    public void hideSettting()
    {
        if (mSettingDialog!=null)
        {
            mSettingDialog.SetActive(false);    
        }
    }

    public void showSettting()
    {
        if (mSettingDialog!=null)
        {
            mSettingDialog.SetActive(true);    
        }
    }

    /// <summary>
    /// 背景音乐
    /// </summary>
    /// <param name="value"></param>
    private void OnMusicValueChanged(float value)
    {
       
    }
    
    private void OnEffectValueChanged(float value)
    {
  
    }

    public override void OnDestroy()
    {
        base.OnDestroy();   
    }

    /// <summary>
    /// PlayerPrefs key under which the scroll position is saved and restored.
    /// </summary>
    string key = "MyScene_ScrollPos"; // 保存用的key

    void OnEnable()
    {
        // 延迟一帧后恢复滚动位置
        StartCoroutine(RestoreScroll());
    }

    /// <summary>
    /// Started from OnEnable. The one-frame delay comes before the stored value is written to
    /// scrollRect.
    /// </summary>
    IEnumerator RestoreScroll()
    {
        yield return null;// 等UI处理好
        // With no saved value the default is 1, which is the top of a ScrollRect.
        float savedPos = PlayerPrefs.GetFloat(key, 1f);
        scrollRect.verticalNormalizedPosition = savedPos;
    }

    /// <summary>
    /// verticalNormalizedPosition runs from 0 at the bottom to 1 at the top. Save writes
    /// PlayerPrefs to storage at once instead of waiting for a normal quit.
    /// </summary>
    void OnDisable()
    {
        // 离开场景时保存
        PlayerPrefs.SetFloat(key, scrollRect.verticalNormalizedPosition);
        PlayerPrefs.Save();
    }
}
