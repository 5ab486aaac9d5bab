/*
 * Creates the player from playerPrefab at (0, 25, 0), stores it in nowPlayer and points the camera
 * controller's target at it, as a scene singleton through which other classes read the current
 * player and its death flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class GPlayerSpawner : MonoBehaviour
{
    // 싱글톤: 다른 클래스에서 GPlayerSpawner를 쉽게 불러올 수 있게 해줍니다.
    private static GPlayerSpawner _instance = null;

    public static GPlayerSpawner Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GPlayerSpawner)) as GPlayerSpawner;

                if (_instance == null)
                {
                    Debug.Log("싱글톤 예외발생");
                }
            }
            return _instance;
        }
    }
    public GameObject playerPrefab;
    public GameObject nowPlayer;

    /// <summary>
    /// GPlayerMover sets this on a fatal fall; GGameManager stops scoring while it is true.
    /// </summary>
    public bool isPlayerDead;
    public void SpawnPlayer()
    {
        GameObject playerObj = Instantiate(playerPrefab);
        playerObj.transform.position = new Vector3(0, 25, 0);

        nowPlayer = playerObj;

        GCameraController.Instance.target = nowPlayer.transform;
    }
}
