/*
 * Drives the follow camera and the sideways swipe steering of the player, as a scene singleton
 * that other classes reach through Instance. Each frame Update casts pointer rays at objects
 * tagged SwipePlate and turns the drag into a clamped x position for target. LateUpdate then moves
 * this object to target's y and z while keeping its own x. Awake saves the main camera's local
 * pose so ResetCamera can restore it, while CameraAngleChange runs two coroutines that lerp the
 * main camera to a fixed angle and offset. StartWithDelay opens startAvailabe 0.1 s after Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GCameraController : MonoBehaviour
{
    // 싱글톤: 다른 클래스에서 GCameraController를 쉽게 불러올 수 있게 해줍니다.
    private static GCameraController _instance = null;

    /// <summary>
    /// Searches the scene on first use and caches the result; if no instance exists it logs and
    /// returns null, and the next call searches again.
    /// </summary>
    public static GCameraController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GCameraController)) as GCameraController;

                if (_instance == null)
                {
                    Debug.Log("싱글톤 예외발생");
                }
            }
            return _instance;
        }
    }
    /// <summary>
    /// GPlayerMover only starts a run on click once StartWithDelay has set this, 0.1 s after Start.
    /// </summary>
    public bool startAvailabe = false;
    /// <summary>
    /// Set by GPlayerSpawner.SpawnPlayer; Update needs it assigned whenever a click hits a
    /// SwipePlate.
    /// </summary>
    public Transform target;

    public Vector3 initialVectorPos; //기본 카메라 포지션
    public Quaternion initialRotation; //기본 카메라 앵글

    /// <summary>
    /// Each flag is cleared when its lerp coroutine starts and set when that lerp reaches its
    /// target.
    /// </summary>
    public bool cameraPosChangeEnd = false;
    public bool cameraRotChangeEnd = false;
    /// <summary>
    /// GPlayerMover clears this when the player dies, which stops LateUpdate from following.
    /// </summary>
    public bool normalCamerafollow = true;
    public float cameraMoveSpeed = 1;

    /// <summary>
    /// Clamp range for target's x after a swipe: inGameMin is the left limit and inGameMax the
    /// right.
    /// </summary>
    public float inGameMax = -20;
    public float inGameMin = -50;

    public Vector3 startHitPoint;
    public Vector3 laterHitPoint;

    /// <summary>
    /// Target position captured with startHitPoint; swipe offsets are applied relative to this x,
    /// not added frame by frame.
    /// </summary>
    public Vector3 lastPosition;
    /// <summary>
    /// When false, or while isGatter is set, Update only re-anchors the drag and does not move the
    /// target.
    /// </summary>
    public bool playerControllEnable = true;

    public ParticleSystem downParticle;

    [Header("스와이프컨트롤 감도")] [Range(1f, 6f)]
    public float swipeSensitivitiy;

    public Camera RayCamera;

    /// <summary>
    /// Each lerp timer advances by 0.01 per 0.01 s wait, so a lerp takes about 100 waits of at
    /// least one frame each.
    /// </summary>
    private float positionLerpTime = 0;
    private float rotationLerpTime = 0;

    public ParticleSystem[] strikeParticle;

    private Vector3 finalPlayerVector;

    public bool isGatter;

    private void Awake()
    {
        Application.targetFrameRate = 300;
        // Saved before any angle change so ResetCamera can return the main camera to its starting
        // local pose.
        initialVectorPos = Camera.main.transform.localPosition;
        initialRotation = Camera.main.transform.localRotation;
    }

    private void Start()
    {
        StartCoroutine(StartWithDelay());
    }

    /// <summary>
    /// Runs after every Update, including the swipe steering, so the camera uses the player's
    /// position for this frame.
    /// </summary>
    private void LateUpdate()
    {
        //카메라가 노멀상태로 플레이어를 쫓는 모드인경우.
        if (target != null)
        {
            if (normalCamerafollow)
            {
                NomrmalCameraFollow();//카메라는 플레이어를 쫓아갑니다
            }
        }
    }

    /// <summary>
    /// A press records where the ray first meets the plate and where the target is. While the
    /// button is held, target x becomes lastPosition.x plus the x distance dragged times
    /// swipeSensitivitiy, then clamped. Example: dragging from x 2 to x 3.5 with sensitivity 4 and
    /// lastPosition.x of -30 gives -24, inside [-50, -20].
    /// </summary>
    void Update()
    {
        //좌우 스와이프 구현
        if (playerControllEnable && !isGatter)
        {
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit hitInfo;



                Ray ray = RayCamera.ScreenPointToRay(Input.mousePosition);

                // Hits on other colliders are ignored, so only a drag over the plate counts.
                if (Physics.Raycast(ray, out hitInfo))
                    if (hitInfo.collider != null)
                        if (hitInfo.collider.CompareTag("SwipePlate"))

                        {
                            startHitPoint = hitInfo.point;
                            lastPosition = target.transform.position;
                        }
            }

            if (Input.GetMouseButton(0))
            {
                RaycastHit hitInfo;

                Ray ray = RayCamera.ScreenPointToRay(Input.mousePosition);

                if (Physics.Raycast(ray, out hitInfo))
                    if (hitInfo.collider != null)
                        if (hitInfo.collider.CompareTag("SwipePlate"))
                        {
                            laterHitPoint = hitInfo.point;


                            // Only the x difference is used; movement along the plate's y and z is
                            // dropped.
                            var slippedVector = laterHitPoint.x - startHitPoint.x;

                            target.transform.position = new Vector3(lastPosition.x + slippedVector * swipeSensitivitiy,
                                target.transform.position.y,
                                target.transform.position.z);

                            // With the default limits a result of -55 becomes -50 and -12 becomes
                            // -20.
                            if (target.transform.position.x < inGameMin)
                            {
                                target.transform.position = new Vector3(inGameMin, target.transform.position.y,
                                    target.transform.position.z);
                            }

                            if (target.transform.position.x > inGameMax)
                            {
                                target.transform.position = new Vector3(inGameMax, target.transform.position.y,
                                    target.transform.position.z);
                            }
                        }
            }
        }
        else
        {
            // While steering is locked, the anchor follows the pointer and the player every held
            // frame. When control returns mid-drag, the player does not jump by the distance
            // dragged during the lock.
            if (Input.GetMouseButton(0))
            {
                
                RaycastHit hitInfo;

                Ray ray = RayCamera.ScreenPointToRay(Input.mousePosition);

                if (Physics.Raycast(ray, out hitInfo))
                    if (hitInfo.collider != null)
                        if (hitInfo.collider.CompareTag("SwipePlate"))
                        {
                            startHitPoint = hitInfo.point;
                            lastPosition = target.transform.position;
                        }
            }
        }
    }

    public void StrikeParticlePlayTrueFalse(bool trueIsPlayOrStop)
    {
        if (trueIsPlayOrStop)
        {
            for (var i = 0; i < strikeParticle.Length; i++)
            {
                strikeParticle[i].Play();
            }
        }

        else if (!trueIsPlayOrStop)
        {
            for (var i = 0; i < strikeParticle.Length; i++)
            {
                strikeParticle[i].Stop();
            }
        }
    }


    /// <summary>
    /// The rig's own x is kept so sideways swipes do not shift the camera; only y and z track the
    /// target.
    /// </summary>
    public void NomrmalCameraFollow()
    {
        transform.position = new Vector3(transform.position.x, target.transform.position.y, target.transform.position.z);
    }

    /// <summary>
    /// Restores the pose saved in Awake and clears MainCameraFix.cameraFix, which CameraAnglePos
    /// sets when it finishes; the main camera must carry a MainCameraFix.
    /// </summary>
    public void ResetCamera()
    {
        Camera.main.transform.localRotation = initialRotation;
        Camera.main.transform.localPosition = initialVectorPos;
        Camera.main.transform.GetComponent<MainCameraFix>().cameraFix = false;
    }

    /// <summary>
    /// Both lerps start together and run independently, each from the camera's current local pose.
    /// </summary>
    public void CameraAngleChange()
    {
        StartCoroutine(CameraAngleTurn(Quaternion.Euler(new Vector3(20, 0, 0))));
        StartCoroutine(CameraAnglePos(new Vector3(0f, 12f, -14f)));
    }

    /// <summary>
    /// Called every frame from GPlayerMover.Update. Falling faster than 20 units per second eases
    /// the field of view toward 110, and slower falling or rising eases it toward 80; at exactly
    /// -20 it is left unchanged. With deltaTime 0.01 and speed 1, a field of view of 80 moves 1% of
    /// the gap to 110, reaching 80.3.
    /// </summary>
    public void CameraZoomOutInAuto()
    {
        var fallingSpeed = GPlayerSpawner.Instance.nowPlayer.GetComponent<Rigidbody>().velocity.y;

        if (fallingSpeed < -20)
        {
            Camera.main.fieldOfView =
                Mathf.Lerp(Camera.main.fieldOfView, 110, Time.deltaTime * cameraMoveSpeed);
        }
        else if (fallingSpeed > -20)
        {
            Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, 80, Time.deltaTime * cameraMoveSpeed);
        }

    }

    /// <summary>
    /// rotationLerpTime is a field, so a second call while one is running shares the same timer and both
    /// finish early.
    /// </summary>
    public IEnumerator CameraAngleTurn(Quaternion targetRotation)
    {
        cameraRotChangeEnd = false;

        // The start pose is captured once, so each step interpolates from the call-time rotation
        // and not from the previous step.
        var presentRotation = Camera.main.transform.localRotation;

        while (true)
        {
            yield return new WaitForSeconds(0.01f);
            rotationLerpTime += 0.01f;
            // Past 1 the exact target is set and the timer returns to 0, ready for the next call.
            if (rotationLerpTime > 1)
            {
                Camera.main.transform.localRotation = targetRotation;
                cameraRotChangeEnd = true;
                rotationLerpTime = 0;
                break;
            }

            Camera.main.transform.localRotation =
                Quaternion.Lerp(presentRotation, targetRotation, rotationLerpTime);
        }
    }

    /// <summary>
    /// Steps like CameraAngleTurn but on local position. On finishing it also sets
    /// MainCameraFix.cameraFix, which ResetCamera clears.
    /// </summary>
    public IEnumerator CameraAnglePos(Vector3 targetPosition)
    {
        cameraPosChangeEnd = false;

        var presentPosition = Camera.main.transform.localPosition;

        while (true)
        {
            yield return new WaitForSeconds(0.01f);
            positionLerpTime += 0.01f;
            if (positionLerpTime > 1)
            {
                Camera.main.transform.localPosition = targetPosition;
                cameraPosChangeEnd = true;
                Camera.main.transform.GetComponent<MainCameraFix>().cameraFix = true;
                positionLerpTime = 0;
                break;
            }

            Camera.main.transform.localPosition =
                Vector3.Lerp(presentPosition, targetPosition, positionLerpTime);
        }
    }
    
    /// <summary>
    /// A click in the first 0.1 s after Start cannot begin the run because startAvailabe is still
    /// false.
    /// </summary>
    private IEnumerator StartWithDelay()
    {
        yield return new WaitForSeconds(0.1f);
        startAvailabe = true;
    }
}
