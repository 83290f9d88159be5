/*
 * Keeps one audio player alive across scenes. The first instance becomes the shared Instance and
 * survives scene loads, and later copies destroy their own object. Themes change through a fade
 * coroutine on the single AudioSource, and each effect method plays its clip once over the running
 * theme.
 */
using System.Collections;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    [SerializeField]
    private AudioClip _mainTheme;
    [SerializeField]
    private AudioClip _menuTheme;
    [SerializeField]
    private AudioClip _flagReached;
    [SerializeField]
    private AudioClip _gameStart;
    [SerializeField]
    private AudioClip _scoreCount;
    [SerializeField]
    private AudioClip _scoreFinalized;
    [SerializeField]
    private AudioClip _spikeHit;
    [SerializeField]
    private AudioClip _springBounce;
    [SerializeField]
    private AudioClip _winnerSound;

    private AudioSource _source;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
        _source = GetComponent<AudioSource>();

        MenuTheme();
    }

    public void MainTheme()
    {
        StartCoroutine(ThemeTransition(_mainTheme));
    }

    public void MenuTheme()
    {
        StartCoroutine(ThemeTransition(_menuTheme));
    }

    public void FlagReached()
    {
        // PlayOneShot layers the effect over the theme without replacing the clip that
        // ThemeTransition assigned.
        _source.PlayOneShot(_flagReached);
    }

    public void GameStart()
    {
        _source.PlayOneShot(_gameStart);
    }

    public void ScoreCount()
    {
        _source.PlayOneShot(_scoreCount);
    }

    public void ScoreFinalized()
    {
        _source.PlayOneShot(_scoreFinalized);
    }

    public void SpikeHit()
    {
        _source.PlayOneShot(_spikeHit);
    }

    public void SpringBounce()
    {
        _source.PlayOneShot(_springBounce);
    }

    public void WinnerSound()
    {
        _source.PlayOneShot(_winnerSound);
    }

    /// <summary>
    /// Fades out in ten steps of 0.2 seconds (volume 0.9 down to 0), swaps in and restarts the new
    /// clip, then fades back in over ten more steps (0.1 up to 1.0), about four seconds in all.
    /// </summary>
    private IEnumerator ThemeTransition(AudioClip newTheme)
    {
        for (int i = 9; i >= 0; i--)
        {
            _source.volume = i / 10f;
            yield return new WaitForSeconds(.2f);
        }

        _source.clip = newTheme;
        _source.Play();

        for(int i = 1; i <= 10; i++)
        {
            _source.volume = i / 10f;
            yield return new WaitForSeconds(.2f);
        }
    }
}
