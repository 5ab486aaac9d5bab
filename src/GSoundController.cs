/*
 * Plays background music and effect sounds as a scene singleton. The AudioSource on this object
 * carries the music. Whenever it stops, Update picks a random backgroundMusic clip that differs
 * from the last one when there are several. SoundUp and SoundDown ramp its volume by 0.08 per 0.1
 * s toward maxSoundCoeff or minSoundCoeff. AudioInstancePlay copies the audioPlayer prefab under
 * this object, plays a given source's clip at a random volume and destroys the copy after 1.6 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GSoundController : MonoBehaviour
{
    // 싱글톤: 다른 클래스에서 GSoundController를 쉽게 불러올 수 있게 해줍니다.
    private static GSoundController _instance = null;

    public static GSoundController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GSoundController)) as GSoundController;

                if (_instance == null)
                {
                    Debug.Log("싱글톤 예외발생");
                }
            }
            return _instance;
        }
    }

    public float maxSoundCoeff = .8f;
    public float minSoundCoeff = .3f;

    public AudioSource audioPlayer;             // 인스턴스 생성될 오디오 대상
    public AudioClip[] backgroundMusic;                    // 인스턴스 생성에 쓰일 배경음

    public AudioSource flyingTallyUpStartSound;
    public AudioSource flyingTallyUpFinishSound;
    public AudioSource stageStackClearSound;
    public AudioSource stageClearSound;
    public AudioSource flyingSphereSound;
    public AudioSource dieSound;
    public AudioSource landingSound;
    public AudioSource inGameStartSound;
    public AudioSource combo1;
    public AudioSource combo2;
    public AudioSource combo3;
    public AudioSource bouncySound;
    public AudioSource breakSound;
    public AudioSource boostingSound;
    public AudioSource[] pinAndPinSound;
    public AudioSource[] pinAndSphereSound;

    public bool isLandinSoundPlaying;
    void Awake()
    {
        GetComponent<AudioSource>().volume = maxSoundCoeff;
    }

    // Update is called once per frame
    void Update()
    {
        if (!transform.GetComponent<AudioSource>().isPlaying)
        {
            BGMrefresh();
        }
    }

    public IEnumerator AudioInstancePlay(AudioSource willPlaySource)
    {
        AudioClip thisClip = willPlaySource.clip;

        // Each call gets its own copy so overlapping sounds do not cut each other off; the copy
        // lives 1.6 s whatever the clip length.
        AudioSource inst_AudioPlayer = Instantiate(audioPlayer);
        inst_AudioPlayer.transform.SetParent(transform);

        inst_AudioPlayer.clip = thisClip;
        inst_AudioPlayer.volume = Random.Range(0.3f, 0.7f);
        inst_AudioPlayer.Play();

        yield return new WaitForSeconds(1.6f);

        Destroy(inst_AudioPlayer.gameObject);
    }

    private int previousBGM;
    public void BGMrefresh()
    {
        int selectedBGM = Random.Range(0, backgroundMusic.Length);

        // The retry only runs with two or more clips; with a single clip the same one repeats.
        while (selectedBGM == previousBGM && backgroundMusic.Length > 1)
        {
            selectedBGM = Random.Range(0, backgroundMusic.Length);
        }

        transform.GetComponent<AudioSource>().clip = backgroundMusic[selectedBGM];
        transform.GetComponent<AudioSource>().Play();

        previousBGM = selectedBGM;
    }



    /// <summary>
    /// From the Awake volume of 0.8 it stops at once. From 0.3 it takes seven steps of 0.08, about
    /// 0.7 s, reaching 0.86, and the next check clamps it to 0.8.
    /// </summary>
    public IEnumerator SoundUp()
    {
        while (true)
        {
            if (transform.GetComponent<AudioSource>().volume >= maxSoundCoeff)
            {
                transform.GetComponent<AudioSource>().volume = maxSoundCoeff;
                break;
            }

            transform.GetComponent<AudioSource>().volume += 0.08f;

            yield return new WaitForSeconds(0.1f);
        }
    }

    public IEnumerator SoundDown()
    {
        while (true)
        {
            if (transform.GetComponent<AudioSource>().volume <= minSoundCoeff)
            {
                transform.GetComponent<AudioSource>().volume = minSoundCoeff;
                break;
            }

            transform.GetComponent<AudioSource>().volume -= 0.08f;

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// isLandinSoundPlaying stays true for 1 s after the landing sound starts, letting callers
    /// check whether one began recently.
    /// </summary>
    public IEnumerator PlayLandingSound()
    {
        isLandinSoundPlaying = true;
        landingSound.Play();
        yield return new WaitForSeconds(1f);
        isLandinSoundPlaying = false;
    }
}
