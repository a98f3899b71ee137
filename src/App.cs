using UnityEngine;

/// <summary>
/// アプリ（効果音とＢＧＭ）
/// </summary>
public class App : MonoBehaviour
{
    public static App instance;

    public AudioSource seSource;
    public AudioSource bgmSource;

    public AudioClip manukeSE;
    public AudioClip naguruSE;
    public AudioClip kengaOretatokiSE;
    public AudioClip kendeKiruSE;
    public AudioClip taositaSE;
    public AudioClip sentouBGM;
    public AudioClip kaiketuBGM;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Plays the clip once on its own source, so the BGM goes on under it.
    /// </summary>
    public void PlaySE(AudioClip clip)
    {
        seSource.clip = clip;
        seSource.loop = false;
        seSource.Play();
    }

    public void PlayBGM(AudioClip clip)
    {
        bgmSource.clip = clip;
        bgmSource.loop = true;
        bgmSource.Play();
    }

    public void StopBGM()
    {
        bgmSource.Stop();
    }
}
