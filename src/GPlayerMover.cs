/*
 * Moves the player ball and reacts to the lands it touches, as a singleton component on the
 * spawned player. FixedUpdate adds scaled gravity. Update restores steering, checks for a fatal
 * fall, drives camera zoom, spins the ball and starts the run on a click. OnCollisionEnter applies
 * one-time landing effects per land type. OnCollisionStay records thisLand, presses the ball onto
 * the surface and sets velocity by land type after back-edge and side checks. Steering is locked
 * through GCameraController.playerControllEnable.
 */
using System.Collections;
using UnityEngine;

public class GPlayerMover : MonoBehaviour

{
    // 싱글톤: 다른 클래스에서 GPlayerMover를 쉽게 불러올 수 있게 해줍니다.
    private static GPlayerMover _instance = null;

    public static GPlayerMover Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GPlayerMover)) as GPlayerMover;

                if (_instance == null)
                {
                    Debug.Log("싱글톤 예외발생");
                }
            }
            return _instance;
        }
    }


    public float xPoint;
    public float speed;
    public bool stayEnable = true;
    /// <summary>
    /// Scales globalGravitiy in FixedUpdate; the force is applied as acceleration, so mass does not
    /// change it.
    /// </summary>
    public float gravityScale;
    /// <summary>
    /// perfectCombo minus one indexes the perfectEffect entry that RefreshPerfectEffectPlay plays;
    /// 0 plays none.
    /// </summary>
    public int perfectCombo;
    private bool addScoreEnable = true;

    private float nowMovementZ;

    private Vector3 initialMousePosition;

    private float presentMovementZ;

    private float startingX;
    private bool tooMuchMoveAtOnce;


    public bool zoomEnableisPlaying;


    private Vector3 laterMousePoint;
    private Vector3 previousCp;
    private Vector3 presentCp;
    private Vector3 directionVector;

    /// <summary>
    /// Set on every OnCollisionStay with a Land and kept after leaving it; WorstDie and
    /// GGameManager read it.
    /// </summary>
    public GameObject thisLand;

    private float globalGravitiy = -9.81f;

    private int presentLandType = 6;

    public ParticleSystem[] perfectEffect;
    public ParticleSystem landingEffect;

    private float realPositionX;

    private Vector3 previousPosForBug;
    private Vector3 presentPosForBug;

    /// <summary>
    /// True for 0.2 s after a booster trigger; it blocks another booster impulse, the forward
    /// landing impulse and the velocity overrides in OnCollisionStay.
    /// </summary>
    public bool isBoosting;

    // True while GatterPreventMoving holds the steering lock.
    private bool isGatterLocked;

    private void FixedUpdate()
    {
        // With gravityScale 2 this adds 19.62 units per second squared downward each physics step,
        // on top of any gravity the Rigidbody applies itself.
        var newGravity = globalGravitiy * gravityScale * Vector3.up;
        GetComponent<Rigidbody>().AddForce(newGravity, ForceMode.Acceleration);
    }

    /// <summary>
    /// Kills the player once it falls more than 500 below thisLand or more than 60 below the
    /// stage's last land, and both must exist. For example, with thisLand at y 0 and the last land
    /// at y -100, death comes below y -160. isPlayerDead keeps this from firing twice; afterwards
    /// following stops, the camera resets and any pending flying bonus is dropped.
    /// </summary>
    private void WorstDie()
    {
        if (thisLand != null && GStageMaker.Instance.nowLastLand != null)
        {
            bool worstLevelDie = !GPlayerSpawner.Instance.isPlayerDead && (transform.position.y <
                                                                           thisLand.transform.position.y - 500f ||
                                                                           transform.position.y <
                                                                           GStageMaker.Instance.nowLastLand.transform
                                                                               .position.y - 60);

            if (worstLevelDie)
            {
                GCameraController.Instance.normalCamerafollow = false;
                GUiController.Instance.WhenPlayerDie();
                GPlayerSpawner.Instance.isPlayerDead = true;
                GDataBank.Instance.flyingScore = 0;
                GCameraController.Instance.downParticle.Stop();
                GCameraController.Instance.ResetCamera();
            }
        }
    }

    void Update()
    {
        // Control locked by IsBlockSide is released again on the next frame; the gatter lock is
        // held until its own coroutine releases it.
        if (!GCameraController.Instance.playerControllEnable && !isGatterLocked)
        {
            GCameraController.Instance.playerControllEnable = true;
        }

        WorstDie();

        GCameraController.Instance.CameraZoomOutInAuto();

        if (GetComponent<Rigidbody>().velocity.z != 0 && addScoreEnable)
        {
            addScoreEnable = false;
        }

        // Spin about x grows with forward speed: at a z velocity of 40 the ball turns (20 + 40) ×
        // 23 = 1380 degrees per second.
        transform.Rotate(
            new Vector3(20 + GetComponent<Rigidbody>().velocity.z, 0, 0) * (Time.deltaTime * 23));

        // A click only starts the run from the Main state and after the camera's start delay has
        // passed.
        if (Input.GetMouseButtonDown(0) && GUiController.Instance.sceneStatus == (int)GUiController.SceneStatus.Main &&
            GCameraController.Instance.startAvailabe)
        {
            GUiController.Instance.WhenInGameStarted();
            StartCoroutine(GSoundController.Instance.SoundUp());
        }
    }

    /// <summary>
    /// Every effect is stopped first so at most one combo effect plays; perfectCombo must not
    /// exceed perfectEffect.Length.
    /// </summary>
    public void RefreshPerfectEffectPlay()
    {
        for (int i = 0; i < perfectEffect.Length; i++)
        {
            perfectEffect[i].Stop();
        }

        if (perfectCombo != 0)
        {
            perfectEffect[perfectCombo - 1].Play();
        }
    }

    /// <summary>
    /// Holds steering off from a gatter landing until the stored stage number or stageStack differs
    /// from the values captured then, polling every 0.01 s. isGatterLocked keeps Update from
    /// turning control back on in between.
    /// </summary>
    private IEnumerator GatterPreventMoving(int previousStage, int previousStageStack)
    {
        GCameraController.Instance.playerControllEnable = false;
        isGatterLocked = true;

        while (true)
        {
            if (previousStage != GDataBank.Instance.PresentStage_LOCAL ||
                previousStageStack != GDataBank.Instance.stageStack)
            {
                isGatterLocked = false;
                GCameraController.Instance.playerControllEnable = true;
                break;
            }

            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Compares the contact x with the land's pivot x to pick a side. The player is against that
    /// side when its centre lies a full collider radius outward from the contact. Example: a
    /// contact at x -5 left of a centre at 0, with radius 0.5, counts once the player x is -5.5 or
    /// less. A hit also turns steering off until Update restores it next frame; a contact exactly
    /// at the centre x never counts.
    /// </summary>
    bool IsBlockSide(Vector3 m_collisionPoint, Vector3 m_landCenter)
    {
        if (m_collisionPoint.x < m_landCenter.x) //포인트가 좌측면 충돌
        {
            if (transform.position.x <= m_collisionPoint.x - GetComponent<SphereCollider>().radius)
            {
                GCameraController.Instance.playerControllEnable = false;
                return true;
            }

            return false;
        }
        else if (m_collisionPoint.x > m_landCenter.x) //포인트가 우측면 충돌
        {
            if (transform.position.x >= m_collisionPoint.x + GetComponent<SphereCollider>().radius)
            {
                GCameraController.Instance.playerControllEnable = false;
                return true;
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Uses the land's MeshCollider if present, otherwise its BoxCollider, so each land needs one
    /// of the two; true when the player's centre is behind the collider's near z bound.
    /// </summary>
    bool IsBackEdge(GameObject m_thisLand)
    {
        Vector3 landVector;

        if (m_thisLand.GetComponent<MeshCollider>() != null)
        {
            landVector = m_thisLand.GetComponent<MeshCollider>().bounds.min;
        }
        else
        {
            landVector = m_thisLand.GetComponent<BoxCollider>().bounds.min;
        }

        if (transform.position.z < landVector.z)
        {
            // 땅 뒤로 빠지는놈. 
            return true;
        }

        return false;
    }

    private void OnTriggerEnter(Collider other)
    {
        // The impulse of 96 up and 120 forward adds to the current velocity, and isBoosting blocks
        // a repeat during the 0.2 s window.
        if (other.CompareTag("BoosterZone") && !isBoosting)
        {
            GetComponent<Rigidbody>()
                .AddForce(new Vector3(0, 0.8f, 1) * 120f,
                    ForceMode.Impulse);
            StartCoroutine(MakeIsBoosterForSeconds(0.2f));
        }
    }


    IEnumerator MakeIsBoosterForSeconds(float seconds)
    {
        isBoosting = true;
        yield return new WaitForSeconds(seconds);
        isBoosting = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Land"))
        {
            landingEffect.Play();
            presentLandType = collision.gameObject.GetComponent<LandInformation>().thisType;
            // A trampoline impulse reuses the current x velocity as its x part, with 200 up and 40
            // forward. Types other than 0, 1 and 4 get a forward impulse of 80 unless boosting.
            switch (presentLandType)
            {
                case 1: // 트램플린
                    GetComponent<Rigidbody>()
                        .AddForce(
                            new Vector3(GetComponent<Rigidbody>().velocity.x, 200, 40),
                            ForceMode.Impulse);
                    break;

                case 0: // 빈판 

                    GCameraController.Instance.downParticle.Play();

                    break;

                case 4: // 게터

                    StartCoroutine(GUiController.Instance.TextMessage("GATTER",
                        new Vector3(GGameManager.Instance.screecSize * 0.25f, 0, 0), 120, 140, 120, true));

                    StartCoroutine(GatterPreventMoving(GDataBank.Instance.PresentStage_LOCAL,
                        GDataBank.Instance.stageStack));

                    break;

                default:

                    if (!isBoosting)
                    {
                        GetComponent<Rigidbody>().AddForce(Vector3.forward * 80f, ForceMode.Impulse);
                    }

                    break;
            }
        }
    }


    private void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.CompareTag("Land"))
        {
            thisLand = collision.gameObject;

            // The offset from contact to ball centre, times 5, pushes the ball away from the
            // surface as acceleration on each contact step.
            Vector3 antiGravityVector = transform.position - collision.contacts[0].point;
            GetComponent<Rigidbody>().AddForce(antiGravityVector * 5f, ForceMode.Acceleration);

            Vector3 collisionPoint = collision.contacts[0].point;


            Vector3 landCenter = thisLand.transform.position;

            // A ball behind the land's near edge is sent down and forward at 40 × (0, -1, 0.5) and
            // skips the other handling.
            if (IsBackEdge(thisLand))
            {
                GetComponent<Rigidbody>().velocity = new Vector3(0, -1, 0.5f) * 40f;
                return;
            }

            if (!isBoosting)
            {
                // Against a side the ball is pushed away from the last contact in x and y, plus a
                // fixed forward push of 30, and no velocity override applies this step.
                if (IsBlockSide(collisionPoint, landCenter))
                {
                    Vector3 wantForceVector = transform.position -
                                              collision.contacts[collision.contacts.Length - 1].point;
                    var oppoNormalVector = wantForceVector.normalized;
                    GetComponent<Rigidbody>().AddForce(
                        new Vector3(oppoNormalVector.x * 20f, oppoNormalVector.y * 20f, 30));

                    return;
                }


                presentLandType = collision.gameObject.GetComponent<LandInformation>().thisType;

                // Every case except the trampoline replaces velocity outright each step, so
                // sideways speed from physics is dropped while swipes still move x through the
                // transform.
                switch (presentLandType)
                {
                    case 0: // 빈판
                        GetComponent<Rigidbody>().velocity = Vector3.forward * 40f;
                        break;

                    case 1: // 트램플린
                        break;

                    case 2: // 범버
                        // The bumper direction comes from how the contact moved in y and z since
                        // the last step; a direction pointing both down and back is flipped, so
                        // (0, -0.6, -0.8) becomes (0, 0.6, 0.8) before scaling to 100.
                        presentCp = new Vector3(0, collision.contacts[0].point.y, collision.contacts[0].point.z);
                        directionVector = (presentCp - previousCp).normalized;
                        Vector3 tempDirectVector = new Vector3(0, directionVector.y, directionVector.z);

                        if (tempDirectVector.y < 0 && tempDirectVector.z < 0)
                        {
                            tempDirectVector = new Vector3(tempDirectVector.x, -tempDirectVector.y, -tempDirectVector.z);
                        }

                        GetComponent<Rigidbody>().velocity = tempDirectVector * 100f;
                        previousCp = presentCp;

                        break;

                    case 3: // 유리판
                        GetComponent<Rigidbody>().velocity = Vector3.down * 20f;
                        break;

                    case 4: // 게터 입구
                        GetComponent<Rigidbody>().velocity = Vector3.forward * 40f;
                        break;

                    case 5: // 부스트땅  60속도 유지
                        GetComponent<Rigidbody>().velocity = Vector3.forward * 60f;
                        break;

                    default:
                        GetComponent<Rigidbody>().velocity = Vector3.forward * 40f;
                        break;
                }
            }
        }
    }
}
