/*
 * Runs the game loop as a scene singleton. Awake records the screen width and calls
 * GameReadytoStart, which spawns the player, resets the stage spawn point, turns on camera
 * following and starts map generation. Update quits on a double Escape. While the UI reports
 * InGame, it also adds a point every 0.1 s and starts AddFlyingScore once the player passes the
 * far z bound of a land flagged EnableFlyingtime. GameStart hands the player to physics, and
 * EndGame_AllDestroy_RecordNowScore saves the best score and destroys the player and the map
 * children.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GGameManager : MonoBehaviour
{
    // 싱글톤: 다른 클래스에서 GameManager를 쉽게 불러올 수 있게 해줍니다.
    private static GGameManager _instance = null;

    public static GGameManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GGameManager)) as GGameManager;

                if (_instance == null)
                {
                    Debug.Log("싱글톤 예외발생");
                }
            }
            return _instance;
        }
    }
    
    
    
    public Transform mapsFolder;

    private float delTime;

    public float screecSize;

    public bool scoreCountEnable = true;

    private void Awake()
    {
        screecSize = Screen.width;
        GameReadytoStart();
    }

    public void GameStart()
    {
        GPlayerSpawner.Instance.nowPlayer.GetComponent<Rigidbody>().isKinematic = false;
    }

    /// <summary>
    /// Counts Escape releases inside the 0.3 s window opened by the first one; a count of two quits
    /// the app.
    /// </summary>
    private int exitCountValue = 0;
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            exitCountValue++;
            if (!IsInvoking("Disable_DoubleClick"))
                Invoke("Disable_DoubleClick", 0.3f);
        }
 
        if (exitCountValue == 2)
        {
            CancelInvoke("Disable_DoubleClick");
            Application.Quit();
        }
        
        // Score only counts while sceneStatus is InGame; the quit check above still runs in every
        // state.
        if (GUiController.Instance.sceneStatus != (int)GUiController.SceneStatus.InGame)
        {
            return;
        }

        //점수가올라가는부분
        if (!GPlayerSpawner.Instance.isPlayerDead && scoreCountEnable)
        {
            // The remainder is kept by subtracting 0.1 instead of zeroing, so scoring stays near
            // ten points per second at any frame rate.
            delTime += Time.deltaTime;
            if (delTime > 0.1f)
            {
                GDataBank.Instance.nowScore += 1;
                delTime -= 0.1f;
            }
        }
        

        //플라잉 스코어올라가는부분

        if (!GPlayerSpawner.Instance.isPlayerDead &&
            GPlayerSpawner.Instance.nowPlayer.GetComponent<GPlayerMover>().thisLand != null &&
            GPlayerSpawner.Instance.nowPlayer.GetComponent<GPlayerMover>().thisLand.GetComponent<LandInformation>().EnableFlyingtime)
        {
            var playerZposition = GPlayerSpawner.Instance.nowPlayer.transform.position.z;
            GameObject presentLand = GPlayerSpawner.Instance.nowPlayer.GetComponent<GPlayerMover>().thisLand;
            // isFlyingScoreAddCorPlaying keeps a second counting coroutine from starting while one
            // runs.
            if (playerZposition > presentLand.GetComponent<Collider>().bounds.max.z && !isFlyingScoreAddCorPlaying)
            {
                StartCoroutine(AddFlyingScore(presentLand));
            }
        }
    }

    // Invoked 0.3 s after the first Escape release: the count starts again from 0.
    void Disable_DoubleClick()
    {
        exitCountValue = 0;
    }

    private bool isFlyingScoreAddCorPlaying;

    /// <summary>
    /// Adds 8 to flyingScore each frame until the player's current land changes or the player dies.
    /// Then the total goes into nowScore, is shown through TextMessage at an x offset of 11% of the
    /// screen width when not zero, and is cleared. For example, 30 frames in the air earns 240.
    /// </summary>
    private IEnumerator AddFlyingScore(GameObject m_thisLand)
    {
        isFlyingScoreAddCorPlaying = true;
        Vector3 wantUIVector = new Vector3(screecSize * 0.11f, 0, 0);
        while (true)
        {
            GPlayerMover gPlayerMover = GPlayerSpawner.Instance.nowPlayer.GetComponent<GPlayerMover>();
            GameObject presentLand = gPlayerMover.thisLand;
            
            if (m_thisLand != presentLand || GPlayerSpawner.Instance.isPlayerDead)
            {
                
                
                GDataBank.Instance.nowScore += GDataBank.Instance.flyingScore;

                if (GDataBank.Instance.flyingScore != 0)
                {
                    StartCoroutine(GUiController.Instance.TextMessage("+ " + GDataBank.Instance.flyingScore,
                        wantUIVector, 110, 130, 110, true));
                }

                GDataBank.Instance.flyingScore = 0;
                isFlyingScoreAddCorPlaying = false;

                break;
            }

            GDataBank.Instance.flyingScore += 8;

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// SpawnPlayer runs first so that nowPlayer and the camera target exist before following is
    /// turned on and the map starts building.
    /// </summary>
    public void GameReadytoStart()
    {
        GPlayerSpawner.Instance.SpawnPlayer();
        GStageMaker.Instance.spawnPoint = new Vector3(0, 0, 0);
        GCameraController.Instance.normalCamerafollow = true;
        StartCoroutine(GStageMaker.Instance.MapAutoMake());
    }


    /// <summary>
    /// The best score is saved before anything is destroyed; every child of mapsFolder is destroyed
    /// by index.
    /// </summary>
    public void EndGame_AllDestroy_RecordNowScore()
    {
        if (GDataBank.Instance.BestScore_LOCAL < GDataBank.Instance.nowScore)
        {
            GDataBank.Instance.BestScore_LOCAL = GDataBank.Instance.nowScore;
        }

        Destroy(GPlayerSpawner.Instance.nowPlayer);

        for (int i = 0; i < mapsFolder.transform.childCount; i++)
        {
            Destroy(mapsFolder.transform.GetChild(i).gameObject);
        }

        GPlayerSpawner.Instance.nowPlayer.transform.position = new Vector3(0, 20, 0);
    }
}
