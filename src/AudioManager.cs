/*
 * A persistent audio player. Its one kept instance owns two AudioSources: one loops background
 * music, the other plays overlapping one-shot effects. Callers pass a Resources path from the
 * constants below. A path that does not load does nothing.
 */
using UnityEngine;

/// <summary>
/// 常驻的音频管理：循环背景音乐和一次性音效
/// </summary>
public class AudioManager : KeptSingleton<AudioManager>
{
    public const string MAIN_BKG = "audio/main_bkg";
    public const string CIRCLE_BKG = "audio/circle_bkg";
    public const string CIRCLE_RUN_BKG = "audio/circle_run_bkg";
    public const string BALL_BKG = "audio/ball_bkg";
    public const string DRAG_JUMP_EFFECT = "audio/drag_jump";
    public const string COIN_EFFECT = "audio/coin";
    public const string SUCCESS_EFFECT = "audio/success";
    public const string FAILED_EFFECT = "audio/failed";
    public const string BALL_EFFECT = "audio/ball";

    public AudioSource musicSource;
    public AudioSource effectSource;

    protected override void Awake()
    {
        base.Awake();
        // base.Awake may have destroyed this duplicate, but Unity's Destroy is deferred, so a
        // duplicate returns here to avoid adding sources.
        if (Instance != this) return;
        musicSource = gameObject.AddComponent<AudioSource>();
        effectSource = gameObject.AddComponent<AudioSource>();
    }

    public void PlayMusic(string path)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        // 同一首已在播放时不重新开始
        if (clip == null || (musicSource.clip == clip && musicSource.isPlaying)) return;
        musicSource.clip = clip;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void playEffect(string path)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip != null)
        {
            // PlayOneShot lets effects overlap on the one source without replacing its clip.
            effectSource.PlayOneShot(clip);
        }
    }
}
