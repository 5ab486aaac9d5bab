/*
 * Configures each spawned land piece and drives its behaviour at runtime. Start rolls whether the
 * land sways sideways and whether it gets a bouncing booster sprite. It also adds a random pin
 * group on the last land and a stretched perfect-line sprite on perfect lands. FixedUpdate moves
 * the booster and the swaying land. OnCollisionEnter plays landing sounds and scores a perfect hit
 * once per land, updating combo state on the player and in the data bank.
 */
using UnityEngine;

public class LandInformation : MonoBehaviour
{

    #region Variables
    public enum LandType
    {
        normal = 0, circle, slope, realLastWall, gatter, jump
    }

    private GameObject nowBoosterSprite;
    private bool boosterMoveEnable;

    private Vector3 initialBoosterPos;
    private float boosterMoveDirection = 1;

    /// <summary>
    /// thisType 1 marks a spring land; randomX limits both the spawn X offset and the sway range;
    /// nextLandZ is the extra gap before the next land.
    /// </summary>
    public int thisType, randomX, nextLandZ;

    /// <summary>
    /// Half-width of the X window around the land's centre that counts as a perfect landing.
    /// </summary>
    public float perfectGap;
    private float perfectXpoint;
    public bool perfectZone;

    public bool warigariEnable, EnableFlyingtime;
    public bool isLastLand;

    public GameObject pinGroupSpawnPoint;

    public float initialPositionX;

    public GameObject nowPerfectLind;

    private bool isWarigari;

    #endregion

    public int makeAmount = 1;

    #region Variables
    public int warigariPercent;
    public float warigariSpeed = 8f;
    private float directionSpeedX = 1;
    public int boosterEnablePercent = 50;

    /// <summary>
    /// Sway chance ramps from stage 7 up to stage 16.
    /// </summary>
    int randomWarigariStartStage = 7, randomWarigariMaxStage = 16;
    #endregion


    void Start()
    {
        // Example: at stage 10, t = 3/9, Lerp(0,101,t) = 33.67, so the chance is 33%. From stage
        // 16 on, t is clamped to 1, giving 101, which makes the Range(0,100) test below always
        // true.
        if (GDataBank.Instance.PresentStage_LOCAL >= randomWarigariStartStage)
        {
            warigariPercent = (int)Mathf.Lerp(0f,101, (float)(GDataBank.Instance.PresentStage_LOCAL - randomWarigariStartStage) / (randomWarigariMaxStage - randomWarigariStartStage));
        }
        else
        {
            warigariPercent = 0;
        }

        isWarigari = UnityEngine.Random.Range(0, 100) < warigariPercent;

  
        // The booster is only added to lands with a BoxCollider.
        if (GetSuccessCheckAsPercent(boosterEnablePercent))
        {
            if (transform.GetComponent<BoxCollider>() != null)
            {
                GameObject boosterSprite = Instantiate(GStageMaker.Instance.boostPrefab);
                boosterSprite.transform.SetParent(transform);
                // Places the booster 0.3 of the land's length ahead of its centre (half length
                // minus a fifth).
                float zPos = transform.position.z + transform.GetComponent<BoxCollider>().bounds.size.z * 0.5f - transform.GetComponent<BoxCollider>().bounds.size.z * 0.2f;
                float landSizeX = transform.GetComponent<BoxCollider>().bounds.size.x;
                float initialSpriteSizeX = boosterSprite.GetComponent<SpriteRenderer>().sprite.bounds.size.x;
                // Scales the sprite uniformly so its width matches the land's width.
                float spriteScale = landSizeX / initialSpriteSizeX;

                // The sprite sits 0.1 above the top face of the box.
                boosterSprite.transform.localScale = new Vector3(spriteScale, spriteScale, 1f);
                boosterSprite.transform.position = new Vector3(transform.position.x, transform.position.y + transform.GetComponent<BoxCollider>().bounds.size.y * 0.5f + 0.1f, zPos);

                nowBoosterSprite = boosterSprite;

                // Recorded so FixedUpdate can bounce the booster within ±0.7 Z of this point.
                initialBoosterPos = nowBoosterSprite.transform.position;

                boosterMoveEnable = true;
            }

        }

        // The last land gets a random pin group placed at its spawn marker and parented to it, so
        // the pins move with it.
        if (isLastLand)
        {
            int ranPinNum = Random.Range(0, GStageMaker.Instance.pinGroup_lastLand.Length);
            GameObject madePinGroup = Instantiate(GStageMaker.Instance.pinGroup_lastLand[ranPinNum], pinGroupSpawnPoint.transform.position, Quaternion.identity);

            madePinGroup.transform.SetParent(transform);
        }

        // Stretches the sprite along Y to cover the land's Z length, e.g. a 20-unit land with a
        // 2-unit-tall sprite gives a Y scale of 10. X is fixed at 0.066.
        if (perfectZone)
        {
            GameObject perfectSpriteMake = Instantiate(GStageMaker.Instance.perfectSprite);

            perfectSpriteMake.transform.SetParent(transform);

            Vector3 addYSize;
            if (transform.GetComponent<MeshCollider>() != null)
            {
                addYSize = new Vector3(0, transform.GetComponent<MeshCollider>().bounds.size.y * 0.5f + 0.1f, 0);
            }
            else
            {
                addYSize = new Vector3(0, transform.GetComponent<BoxCollider>().bounds.size.y * 0.5f + 0.1f, 0);
            }

            perfectSpriteMake.transform.position = transform.position + addYSize;

            float landSizeZ;
            if (transform.GetComponent<MeshCollider>() != null)
            {
                landSizeZ = transform.GetComponent<MeshCollider>().bounds.size.z;
            }
            else
            {
                landSizeZ = transform.GetComponent<BoxCollider>().bounds.size.z;
            }


            float initialSpriteSizeY = perfectSpriteMake.GetComponent<SpriteRenderer>().sprite.bounds.size.y;
            float spriteScale = landSizeZ / initialSpriteSizeY;

            nowPerfectLind = perfectSpriteMake;
            perfectSpriteMake.transform.localScale = new Vector3(0.066f, spriteScale, 1f);
        }
    }

    /// <summary>
    /// Succeeds on m_percent of the values 0..99, e.g. 50 → 0..49; it is the same test as in
    /// GStageMaker.
    /// </summary>
    bool GetSuccessCheckAsPercent(int m_percent)
    {
        if (Random.Range(0, 100) <= m_percent - 1)
        {
            return true;
        }
        return false;
    }

    private void FixedUpdate()
    {
        if (boosterMoveEnable)
        {
            // Moves along the sprite's own Y axis while the bounds are checked on world Z. The
            // speed is 1 until the first bound is passed, then ±6 units per second.
            nowBoosterSprite.transform.Translate(new Vector3(0, boosterMoveDirection, 0) * Time.deltaTime);

            if (nowBoosterSprite.transform.position.z > initialBoosterPos.z + 0.7f)
            {
                boosterMoveDirection = -6f;

            }
            else if (nowBoosterSprite.transform.position.z < initialBoosterPos.z - 0.7f)
            {
                boosterMoveDirection = 6f;
            }
        }


        // The swaying land starts moving at 1 unit/s and, once it passes ±randomX in X, reverses
        // at warigariSpeed.
        if (warigariEnable)
        {
            if (isWarigari)
            {
                transform.Translate(new Vector3(directionSpeedX, 0, 0) * Time.deltaTime);
                if (transform.position.x > randomX)
                {
                    directionSpeedX = (-1) * warigariSpeed;
                }
                else if (transform.position.x < -randomX)
                {
                    directionSpeedX = 1 * warigariSpeed;
                }
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            // Spring lands always play the bounce sound; other lands play the landing sound only
            // if it is not already playing.
            if (thisType == 1)
            {
                GSoundController.Instance.bouncySound.Play();
            }
            else if (GSoundController.Instance.isLandinSoundPlaying == false)
            {
                StartCoroutine(GSoundController.Instance.PlayLandingSound());
            }
        }

        if (perfectZone)
        {
            if (collision.gameObject.CompareTag("Player"))
            {
                perfectXpoint = transform.position.x;
                // Clearing perfectZone means only the first player contact with this land is
                // judged.
                perfectZone = false;

                float playerPosX = collision.gameObject.transform.position.x;

                // The window is centred on the land's current X, so a swaying land moves it. For
                // example, at X 2 with a gap of 0.5, a hit needs the player's X strictly between
                // 1.5 and 2.5.
                if (playerPosX > perfectXpoint - perfectGap && playerPosX < perfectXpoint + perfectGap)
                {
                    nowPerfectLind.SetActive(false);

                    collision.gameObject.GetComponent<GPlayerMover>().perfectCombo += 1;

                    GDataBank.Instance.perfectScoreBonusCombo += 1;

                    // The bonus grows with the streak: with perfectScore 100 and bonus combo 1,
                    // the first hit makes the combo 2 and the score 300, and the next makes it 3
                    // and 600.
                    GDataBank.Instance.perfectScore = GDataBank.Instance.perfectScore + 100 * GDataBank.Instance.perfectScoreBonusCombo;

                    StartCoroutine(GUiController.Instance.ColorFadeInOut(new Color32(255,255,255,255), 10f));

                    // Both branches add the same score and differ only in text size. From the
                    // third hit on, the player's combo is held at 3 while the data bank bonus
                    // combo keeps rising.
                    if (collision.gameObject.GetComponent<GPlayerMover>().perfectCombo < 3)
                    {

                        GDataBank.Instance.nowScore += GDataBank.Instance.perfectScore;
                        StartCoroutine(GUiController.Instance.TextMessage("PERFECT!\n+" + GDataBank.Instance.perfectScore, new Vector3(-GGameManager.Instance.screecSize * 0.11f, 0, 0), 110, 130f, 110f , true));

                    }
                    else
                    {

                        GDataBank.Instance.nowScore += GDataBank.Instance.perfectScore;
                        StartCoroutine(GUiController.Instance.TextMessage("PERFECT!\n+" + GDataBank.Instance.perfectScore, new Vector3(-GGameManager.Instance.screecSize * 0.11f, 0, 0), 115, 135f, 115f, true));

                        collision.gameObject.GetComponent<GPlayerMover>().perfectCombo = 3;

                    }

                    // The combo is read after the cap, so it is 1, 2 or 3 and picks the matching
                    // combo sound.
                    int combocount = collision.gameObject.GetComponent<GPlayerMover>().perfectCombo;

                    GSoundController.Instance.breakSound.Play();
                    if (combocount == 1)
                    {
                        GSoundController.Instance.combo1.Play();
                    }
                    else if (combocount == 2)
                    {
                        GSoundController.Instance.combo2.Play();
                    }
                    else if (combocount == 3)
                    {
                        GSoundController.Instance.combo3.Play();
                    }

                    collision.gameObject.GetComponent<GPlayerMover>().RefreshPerfectEffectPlay();

                }
                else if(collision.gameObject.GetComponent<GPlayerMover>().perfectCombo >0 )
                {
                    // This test and the hit test both use strict comparisons, so a player exactly
                    // on the window edge neither scores nor resets.
                    if (playerPosX < perfectXpoint - perfectGap | playerPosX > perfectXpoint + perfectGap)
                    {
                        // A miss while on a streak restores the base perfect score and resets both
                        // combo counters. A miss with no streak changes nothing.
                        GDataBank.Instance.perfectScore = GDataBank.Instance.initialPerfectScore;
                        GDataBank.Instance.perfectScoreBonusCombo = 1;

                        collision.gameObject.GetComponent<GPlayerMover>().perfectCombo = 0;

                        collision.gameObject.GetComponent<GPlayerMover>().RefreshPerfectEffectPlay();
                    }
                }
            }
        }
    }
}
