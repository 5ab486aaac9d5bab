/*
 * Holds run score, stage counters and perfect-landing scoring values as a scene singleton. It
 * keeps the best score and stage number in PlayerPrefs under BestScore and StageNum. Update copies
 * the player's z, truncated to an int, into playerPositionfromStart. AddStage advances the stored
 * stage, clears stageStack and raises the stored best score when nowScore beats it.
 */
using UnityEngine;

public class GDataBank : MonoBehaviour
{
    // 싱글톤: 다른 클래스에서 GDataBank를 쉽게 불러올 수 있게 해줍니다.
    private static GDataBank _instance = null;

    public static GDataBank Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GDataBank)) as GDataBank;

                if (_instance == null)
                {
                    Debug.Log("싱글톤 예외발생");
                }
            }
            return _instance;
        }
    }
    
    
    
    public float startLandposZ;
    public float lastLandposZ;
    public float playerPositionfromStart;
    private int lastPlayerZ;

    /// <summary>
    /// GGameManager raises this by one every 0.1 s in play and adds the flying bonus to it.
    /// </summary>
    public int nowScore;
    private int bestScore;
    /// <summary>
    /// Grows while the player flies past a land's end; GGameManager moves it into nowScore and
    /// resets it to 0.
    /// </summary>
    public int flyingScore;

 

    /// <summary>
    /// GPlayerMover compares this and the stage number with values captured on a gatter landing to
    /// release steering.
    /// </summary>
    public int stageStack;
    private int presentStage;
    public int initialPerfectScore;
    public int perfectScoreBonusCombo = 1;
    public int perfectScore = 100;

    private void Start()
    {
        initialPerfectScore = perfectScore;
        stageStack = 0;
    }

    void Update()
    {
        if (GPlayerSpawner.Instance.nowPlayer != null)
            if (lastPlayerZ != 0 || lastPlayerZ != (int) GPlayerSpawner.Instance.nowPlayer.transform.position.z)
            {
                playerPositionfromStart = (int) GPlayerSpawner.Instance.nowPlayer.transform.position.z;
                lastPlayerZ = (int) GPlayerSpawner.Instance.nowPlayer.transform.position.z;
            }
    }

    public void AddStage(int n)
    {
        PresentStage_LOCAL += n;
        stageStack = 0;
        if (nowScore > BestScore_LOCAL)
        {
            BestScore_LOCAL = nowScore;
        }
    }

    /// <summary>
    /// Reads and writes go straight to PlayerPrefs; 0 when nothing is stored.
    /// </summary>
    public int BestScore_LOCAL
    {
        get { return PlayerPrefs.GetInt("BestScore", 0); }
        set { PlayerPrefs.SetInt("BestScore", value); }
    }

    public int PresentStage_LOCAL
    {
        // Starts at 1 when nothing has been stored yet.
        get { return PlayerPrefs.GetInt("StageNum", 1); }
        set { PlayerPrefs.SetInt("StageNum", value); }
    }
}
