/*
 * Moves the camera holder sideways, either tracking the target's X or easing back to the centre
 * line. It runs in LateUpdate so it reads the target's position after that frame's movement. Once
 * isCenter is set (CameraChangeZone sets it), centring takes priority over tracking.
 */
using UnityEngine;

public class MainCameraFix : MonoBehaviour
{

    [Header("카메라 움직임 양")]
    [Range(0, 2)] public float cameraMoveRange;

    [HideInInspector]public bool cameraFix;
    static MainCameraFix _instance = null;

    public bool isCenter;
    [Header("카메라 러프 사용시 위에 체크")]
    [Range(0, 1)] public float cameraLerpAmount;

    public static MainCameraFix Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(MainCameraFix)) as MainCameraFix;
                if (_instance == null)
                {
                    Debug.Log("싱글톤 예외발생");
                }
            }
            return _instance;
        }
    }
    void LateUpdate()
    {
        if (isCenter)
        {
            // Moves cameraLerpAmount of the remaining distance each frame, e.g. 0.1 takes X from 4
            // to 3.6.
            transform.localPosition = new Vector3(Mathf.Lerp(transform.localPosition.x, 0, cameraLerpAmount), transform.localPosition.y, transform.localPosition.z);
        }
        else
        {
            if (cameraFix == false)
            {
                // Follows a scaled copy of the target's X, e.g. a target at 3 with a range of 0.5
                // puts the camera at 1.5; Y and Z stay as they are.
                transform.localPosition = new Vector3(GCameraController.Instance.target.position.x * cameraMoveRange, transform.localPosition.y, transform.localPosition.z);
            }
        }
    }
}
