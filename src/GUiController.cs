using UnityEngine;
using UnityEngine.UI; //UI 컴포턴트를 제어하기 위해서
using UnityEngine.SceneManagement;//씬 매니저를 활용하기
using TMPro;

/// <summary>
/// Singleton UI controller for the main, in-game and result screens; every other class reaches it
/// through Instance.
/// </summary>
public class GUiController : MonoBehaviour
{

    //UI에 표시될 캔버스
    public Canvas thisUICanvas;

    //message 볼
    public Transform messageBowl_inCanvas;

    //텍스트 화면 표시
    public TextMeshProUGUI text_BestScore;

    //재시작 버튼 
    public GameObject button_Restart;

    ////텍스트 화면 표시
    public TextMeshProUGUI text_Score;
    public TextMeshProUGUI scroeIs;
    public TextMeshProUGUI text_Stage;

    //스테이지바
    public StageBar stageBar;
    //프로그래스바
    public Slider progressBar;

    public Image Image_BestScore;


    public Image tutorialBar;
    public Image blackPan;

    public Image whitePan;
    public Image Image_Title;

    public TextMeshProUGUI text_FlyingScore;
    public int downPinCount = 0;

    //씬 상태를 위한 enum
    public enum SceneStatus
    {
        /// <summary>
        /// Values match sceneStatus: 0 Main, 1 InGame, 2 Result; sceneStatus stays an int, so it is
        /// compared against these as ints.
        /// </summary>
        Main, InGame, Result
    }

    //씬 감지용
    public int sceneStatus = 0;


    //메세지 텍스트 오브젝트
    public TextMeshProUGUI text_Message;

    //게임이 시작됐을 때 한 번만 호출하기 위함
    bool awakeRefresh = false;

    public Material backgroundMap;
    public Material bodyMaterial;

    public Color32[] bacgroundMapColor;
    public Color32[] landBodyColorReal;
    public Color32[] fogAndCameraColor;
    public int willPaintingColorNum;

    //이전 번호메 저장된 컬러
    public int beforeColorNum = 0;


    //싱글톤 사용법
    public static GUiController Instance
    {
        get
        {
            // Looked up lazily on first access, so a call made before this object exists in the
            // scene still returns null after logging.
            if (_instance == null)
            {
                //제어자 GUIController 타입으로 오브젝트를 찾음
                _instance = FindObjectOfType(typeof(GUiController)) as GUiController;
                if (_instance == null)
                {
                    Debug.Log("싱글톤 예외발생");
                }
            }
            return _instance;
        }
    }

    static GUiController _instance = null;

    public System.Collections.IEnumerator Darking()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void Awake()
    {
        //시작 처리
        WhenGameRestart();


        //Image_BestScore에 최고점수 설정
        text_BestScore.SetText("" + GDataBank.Instance.BestScore_LOCAL);

        StartCoroutine(SmoothColorRefresh());
    }

    /// <summary>
    /// Starts at -1 so the first flyingScore above 10 always counts as a change.
    /// </summary>
    int lastFlyingScore = -1;
    private void Update()
    {

        //lastFlyingScore와 flyingScore가 같지 않으면 
        if (lastFlyingScore != GDataBank.Instance.flyingScore && GDataBank.Instance.flyingScore > 10)
        {
            //사운드가 실행 중이지 않다면
            if (!GSoundController.Instance.flyingTallyUpStartSound.isPlaying)
            {
                //플라잉 스코어 업 스타트 사운드 플레이
                GSoundController.Instance.flyingTallyUpStartSound.Play();
                // Started together with the tally start sound, so both begin only when the start
                // sound was idle.
                GSoundController.Instance.flyingSphereSound.Play();
            }           

            //비행 점수 띄우기
            text_FlyingScore.gameObject.SetActive(true);
            text_FlyingScore.SetText("" + GDataBank.Instance.flyingScore);
            //tallyup start 사운드의 피치를 조절해준다
            GSoundController.Instance.flyingTallyUpStartSound.pitch = Mathf.Lerp(0.5f, 2f, GDataBank.Instance.flyingScore * 0.0005f);


            //어식수 동일화
            lastFlyingScore = GDataBank.Instance.flyingScore;

        }

        //아니면
        else
        {           


            //스타트 사운드가 실행중이라면
            if (GSoundController.Instance.flyingTallyUpStartSound.isPlaying)
            {
                //스타트 사운드 정지
                GSoundController.Instance.flyingTallyUpStartSound.Stop();
                //스타트 사운드 정지하고 파이널 사운드 실행
                GSoundController.Instance.flyingTallyUpFinishSound.Play();
            }

            //비행 점수 끄기
            text_FlyingScore.gameObject.SetActive(false);
        }


        //nowScore에 현재 점수를 입력해준다
        text_Score.SetText("" + GDataBank.Instance.nowScore);



        //null체크를 해주자
        if (progressBar.gameObject)
        {
            //progressBar에 minValue를 시작 포지션으로 설정
            progressBar.minValue = (int)GDataBank.Instance.startLandposZ;

            //max값을 랜드 포지션 값으로 설정
            progressBar.maxValue = (int)GDataBank.Instance.lastLandposZ;

            //현재 value 값을 플레이어의 포지션으로 설정
            progressBar.value = (int)GDataBank.Instance.playerPositionfromStart;
        }


    }



    //호출되면 화면에 흰색이 서서히 나타났다가 사라지는 함수
    public System.Collections.IEnumerator ColorFadeInOut(Color32 initialColor, float speed)
    {
        //흰 판때기 인스턴스
        Image inst_pan = Instantiate(whitePan);
        //흰색으로 칠한다
        inst_pan.transform.SetParent(thisUICanvas.transform);
        inst_pan.color = initialColor;
        inst_pan.rectTransform.anchoredPosition = new Vector3(0, 0, 0);
        inst_pan.gameObject.SetActive(true);

        //알파값 조정할 친구
        float alpha = 0;

        // The fade-in steps once per frame, like the fade-out below. Alpha is in byte units and
        // color.a is 0-1, so the loop ends once alpha passes about 217.
        while (true)
        {
            alpha += speed;

            // The float is cast to a byte, so speed must be greater than 0 or this loop never
            // ends.
            inst_pan.color = new Color32(initialColor.r, initialColor.g, initialColor.b, (byte)alpha);

            if (inst_pan.color.a > 0.85)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        // The fade-out steps once per frame. With speed 5 it falls from about 220 to below 26 in
        // roughly 39 frames, and then the pan is destroyed.
        while (true)
        {
            alpha -= speed;

            inst_pan.color = new Color32(initialColor.r, initialColor.g, initialColor.b, (byte)alpha);

            if (inst_pan.color.a < 0.1)
            {
                Destroy(inst_pan.gameObject);
                break;
            }
            yield return new WaitForEndOfFrame();
        }

    }

    /// <summary>
    /// Pops a text that grows by 5% each tick up to maxSize, shrinks back to minSize, then fades by
    /// 0.025 alpha per tick and destroys itself.
    /// </summary>
    public System.Collections.IEnumerator TextMessage(string willShowText, Vector3 canvasPosition, float fontSize, float maxSize, float minSize, bool randomRotation)
    {
        TextMeshProUGUI inst_Text = Instantiate(text_Message);
        inst_Text.SetText(willShowText);
        inst_Text.transform.SetParent(messageBowl_inCanvas.transform);
        inst_Text.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        inst_Text.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        inst_Text.rectTransform.anchoredPosition = canvasPosition;
        inst_Text.color = new Color(text_Message.color.r, text_Message.color.g, text_Message.color.b, 1);
        inst_Text.fontSize = fontSize;


        if (randomRotation)
        {
            // Tilts the text by a random 10 to 34 degrees, because the integer Random.Range leaves
            // out the upper bound.
            inst_Text.rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(10, 35)));
        }

        float fonstsizeAdd = 0.05f;

        bool fontBigger = true;

        while (true)
        {
            // Once growth stops, fontBigger stays false, so the text never grows again.
            if (inst_Text.fontSize < maxSize && fontBigger == true)
            {
                inst_Text.fontSize += inst_Text.fontSize * fonstsizeAdd;
            }
            else
            {
                fontBigger = false;

                if (inst_Text.fontSize > minSize)
                {
                    inst_Text.fontSize -= inst_Text.fontSize * fonstsizeAdd;
                }

                else
                {
                    inst_Text.color = new Color(inst_Text.color.r, inst_Text.color.g, inst_Text.color.b, inst_Text.color.a - 0.025f);
                }
            }

            // Alpha goes below zero after about 41 fade ticks of 0.025 from 1.
            if (inst_Text.color.a < 0.0f)
            {
                Destroy(inst_Text.gameObject);
                break;
            }

            yield return new WaitForSeconds(0.01f);
        }
    }

    //리셋을 딜레이하는 함수
    public System.Collections.IEnumerator ResetGameWithDelay(float seconds)
    {
        //다운 핀 카운터 초기화
        downPinCount = 0;

        // Scoring stays off until the round restarts below.
        GGameManager.Instance.scoreCountEnable = false;

        //퍼펙트 스코어 초기화
        GDataBank.Instance.perfectScore = GDataBank.Instance.initialPerfectScore;
        GDataBank.Instance.perfectScoreBonusCombo = 1;

        //다운 파티클을 멈춘다
        GCameraController.Instance.downParticle.Stop();

        //핀 점수 텍스트
        TextMeshPro m_PinScoreText = GameObject.FindGameObjectWithTag("PinScoreText").GetComponent<TextMeshPro>();

        while (true)
        {
            //카메라가 돌아오는 게 도착까지 진행됐다면
            if (GCameraController.Instance.cameraPosChangeEnd && GCameraController.Instance.cameraRotChangeEnd)
            {
                //일정 시간 딜레이
                yield return new WaitForSeconds(seconds * 0.9f);

                //다시 시작
                //핀의 다운 여부를 체크한다
                GameObject m_LastLandPinParent = GameObject.FindGameObjectWithTag("PinParent");

                //차일드 내부 핀들을 돌아가면서 체크
                for (int a = 0; a < m_LastLandPinParent.transform.childCount; a++)
                {
                    // The pin state is refreshed before it is read, so isDownPin reflects the
                    // current pose.
                    m_LastLandPinParent.transform.GetChild(a).GetComponent<BowlingPinInfo>().CheckPinDown();

                    //핀이 다운 돼 있을 경우
                    if (m_LastLandPinParent.transform.GetChild(a).GetComponent<BowlingPinInfo>().isDownPin == true)
                    {
                        // downPinCount is reset only at the top of this coroutine. The for loop
                        // runs once before the break, so the count is not doubled.
                        downPinCount++;
                    }
                }

                //달린 핀 갯수가 총 핀 갯수와 같다면 (전부 다운 되었다면) 
                if (downPinCount == m_LastLandPinParent.transform.childCount)
                {
                    //nowScore에 다운된 핀 개수를 곱해서 추가해준다
                    GDataBank.Instance.nowScore += downPinCount * 200;

                    m_PinScoreText.color = new Color32(55, 255, 170, 255);

                    m_PinScoreText.SetText("STRIKE !");
                    // Result replaces this text with the bonus line after one second.
                    StartCoroutine(Result("STRIKE BONUS + " + downPinCount * 200, new Color32(55, 255, 170, 255)));

                    //스트라이크 파티클 발광
                    GCameraController.Instance.StrikeParticlePlayTrueFalse(true);
                }
                else
                {
                    //nowScore에 다운된 핀 개수를 곱해서 추가해준다
                    GDataBank.Instance.nowScore += downPinCount * 100;

                    //넘어진 핀 개수 텍스트
                    m_PinScoreText.color = new Color32(255, 218, 9, 255);
                    m_PinScoreText.SetText("PIN X" + downPinCount);
                    StartCoroutine(Result("BONUS + " + downPinCount * 100, new Color32(255, 218, 9, 255)));
                }

                //일정 시간 아무것도 하지 않는다
                yield return new WaitForSeconds(seconds);

                //게임 재시작
                GGameManager.Instance.EndGame_AllDestroy_RecordNowScore();
                // The restart order is teardown, then setup, then start. The camera is reset only
                // after the new round exists.
                GGameManager.Instance.GameReadytoStart();
                GGameManager.Instance.GameStart();

                GCameraController.Instance.ResetCamera();

                //-------------------------------------스테이지 스택을 올리고 스택이 다 차면 스테이지를 올린다
                //스테이지 스택을 올린다
                GDataBank.Instance.stageStack += 1;

                // Five stacks advance one stage. The stack itself is not reset here, so it depends
                // on AddStage or other code to clear it.
                if (GDataBank.Instance.stageStack == 5)
                {
                    //스테이지 1 증가
                    GDataBank.Instance.AddStage(1);

                    //스테이지바 용량을 초기화
                    stageBar.ReturnAllRects();

                    //스테이지바 내부 내용을 초기화해준다
                    stageBar.RefreshStageBar();

                    GSoundController.Instance.stageClearSound.Play();
                }
                else
                {
                    //스테이지바 내부 내용을 초기화해준다
                    stageBar.RefreshStageBar();

                    GSoundController.Instance.stageStackClearSound.Play();
                }

                //initialize
                text_Score.SetText("" + GDataBank.Instance.nowScore);

                //칼라변경
                StartCoroutine(SmoothColorRefresh());


                //initialize
                m_PinScoreText.SetText(string.Empty);
                // Result sets fontSize to 15, so this restores the default size for the next
                // round.
                m_PinScoreText.fontSize = 20;

                GGameManager.Instance.scoreCountEnable = true;

                //컨트롤러 가능
                GCameraController.Instance.playerControllEnable = true;

                GCameraController.Instance.StrikeParticlePlayTrueFalse(false);

                //페이드 인아웃
                StartCoroutine(ColorFadeInOut(Color.black, 5));

                MainCameraFix.Instance.isCenter = false;
                GCameraController.Instance.isGatter = false;

                // break ends the coroutine after exactly one restart.
                break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

    //결과 텍스트를 잠시 후 표시하는 함수
    public System.Collections.IEnumerator Result(string text, Color32 color)
    {
        while (true)
        {
            //일정 시간 딜레이
            yield return new WaitForSeconds(1);

            //핀 점수 텍스트
            TextMeshPro m_PinScoreText = GameObject.FindGameObjectWithTag("PinScoreText").GetComponent<TextMeshPro>();

            //넘어진 핀 개수 텍스트
            m_PinScoreText.fontSize = 15;
            m_PinScoreText.color = color;
            m_PinScoreText.SetText(text);

            break;
        }

    }

    /// <summary>
    /// On the first call it paints a random theme immediately. Every call then picks a different
    /// index than before and paints it.
    /// </summary>
    public System.Collections.IEnumerator SmoothColorRefresh()
    {
        //게임 시작시 무지개 현상 방지
        while (!awakeRefresh)
        {
            //생성될 컬러 넘버 만들기
            int willColorNum = UnityEngine.Random.Range(0, landBodyColorReal.Length);

            //생성될 컬러로 칠하기
            backgroundMap.color = bacgroundMapColor[willColorNum];
            bodyMaterial.color = landBodyColorReal[willColorNum];
            Camera.main.backgroundColor = fogAndCameraColor[willColorNum];
            RenderSettings.fogColor = fogAndCameraColor[willColorNum];

            //이전 칼라 번호 저장
            beforeColorNum = willColorNum;

            yield return new WaitForEndOfFrame();

            // Set only after the first paint, so later calls skip the immediate random paint.
            awakeRefresh = true;
            break;
        }


        //나올 번호 갖기
        int randColorNum = UnityEngine.Random.Range(0, landBodyColorReal.Length);

        //전과 같은 칼라 번호면
        while (beforeColorNum == randColorNum)
        {
            //나올 번호 갖기
            randColorNum = UnityEngine.Random.Range(0, landBodyColorReal.Length);
        }

        //다음에 나올 컬러 번호 등록하기
        willPaintingColorNum = randColorNum;

        while (true)
        {
            backgroundMap.color = bacgroundMapColor[willPaintingColorNum];
            bodyMaterial.color = landBodyColorReal[willPaintingColorNum];
            Camera.main.backgroundColor = fogAndCameraColor[willPaintingColorNum];
            RenderSettings.fogColor = fogAndCameraColor[willPaintingColorNum];

            //이전 칼라 번호 저장
            beforeColorNum = willPaintingColorNum;

            yield return new WaitForEndOfFrame();
            break;
        }
    }

    //게임 처음 시작
    public void WhenGameRestart()
    {
        //scene 상태가 0 즉, Main 상태가 아니라면
        if (sceneStatus != (int)SceneStatus.Main)
        {
            // Skipped when already on Main (0), so a repeat call only resets the stage bar.
            GCameraController.Instance.playerControllEnable = true;
            GCameraController.Instance.isGatter = false;

            //게임 시작 준비 함수 호출
            GGameManager.Instance.EndGame_AllDestroy_RecordNowScore();

            //게임 초기화
            GGameManager.Instance.GameReadytoStart();

            //리스타트 버튼 끔
            button_Restart.SetActive(false);

            //sceneStatus 0
            sceneStatus = (int)SceneStatus.Main;

            text_BestScore.gameObject.SetActive(false);
            tutorialBar.gameObject.SetActive(true);
            progressBar.gameObject.SetActive(true);
            text_Stage.color = new Color32(48, 48, 48, 255);
            text_Score.color = new Color32(48, 48, 48, 255);
            Image_BestScore.gameObject.SetActive(false);
            tutorialBar.gameObject.SetActive(true);
            blackPan.gameObject.SetActive(false);
            Image_Title.gameObject.SetActive(true);
            // progressBar is switched on above and then off here, so the last SetActive call
            // decides its state.
            progressBar.gameObject.SetActive(false);

            //스테이지 스택 초기화
            GDataBank.Instance.stageStack = 0;
            GPlayerSpawner.Instance.isPlayerDead = false;


            //점수 카운팅 가능
            GGameManager.Instance.scoreCountEnable = true;

            //컬러 변경 < 스무스컬러리프레시
            StartCoroutine(SmoothColorRefresh());

            // This sets the combo to 0, while ResetGameWithDelay resets it to 1.
            GDataBank.Instance.perfectScoreBonusCombo = 0;

            //최고 점수는 켜고 현재 점수는 꺼준다
            Image_BestScore.gameObject.SetActive(true);
           text_Score.gameObject.SetActive(false);
            Image_BestScore.color = new Color32(48, 48, 48, 255);
            text_BestScore.gameObject.SetActive(true);
            text_BestScore.color = new Color32(48, 48, 48, 255);

            //플레이어 스코어 0
            GDataBank.Instance.nowScore = 0;
            scroeIs.gameObject.SetActive(false);

            // Moves the score to its main-screen spot; the result screen uses y = -346.
            text_Score.rectTransform.anchoredPosition = new Vector3(0, -259, 0);
        }

        //스테이지바 내부 내용을 초기화해준다
        stageBar.ReturnAllRects();
        //인게임_스테이지 텍스트용
        stageBar.TextStageOfStageBar(GDataBank.Instance.PresentStage_LOCAL);
    }

    //플레이어 죽음
    public void WhenPlayerDie()
    {
        //scene 상태가 2 즉, 사망 상태가 아니란 뜻
        if (sceneStatus != (int)SceneStatus.Result)
        {
            //카메라를 원점으로 복귀
            GCameraController.Instance.ResetCamera();

            //sceneStatus 2
            sceneStatus = (int)SceneStatus.Result;

            //최고 점수 화면 표시
            text_BestScore.SetText("" + GDataBank.Instance.BestScore_LOCAL);

            //리스타트 버튼 켬
            button_Restart.SetActive(true);

            text_BestScore.gameObject.SetActive(true);
            blackPan.gameObject.SetActive(true);
            progressBar.gameObject.SetActive(false);


            Image_BestScore.gameObject.SetActive(true);
            Image_BestScore.color = Color.yellow;
            scroeIs.gameObject.SetActive(true);

            text_BestScore.color = Color.yellow;
            text_Stage.color = Color.white;
            text_Score.color = Color.white;
            text_Score.gameObject.SetActive(true);


            text_Score.rectTransform.anchoredPosition = new Vector3(0, -346, 0);


            // The best score is raised before it is displayed again below, so a new record shows
            // immediately.
            if (GDataBank.Instance.nowScore > GDataBank.Instance.BestScore_LOCAL)
            {
                GDataBank.Instance.BestScore_LOCAL = GDataBank.Instance.nowScore;
            }

            //사운드 풀력
            GSoundController.Instance.dieSound.Play();

            //게임 사운드 조절
            StartCoroutine(GSoundController.Instance.SoundDown());

            //Image_BestScore에 최고점수 설정
            text_BestScore.SetText("" + GDataBank.Instance.BestScore_LOCAL);

        }
    }

    //인게임 시작
    public void WhenInGameStarted()
    {
        //scene 상태가 1 즉, inGame 상태가 아니란 뜻
        if (sceneStatus != (int)SceneStatus.InGame)
        {
            GCameraController.Instance.playerControllEnable = true;
            // Turns physics on for the player, so nowPlayer must already be spawned.
            GPlayerSpawner.Instance.nowPlayer.GetComponent<Rigidbody>().isKinematic = false;

            //sceneStatus 1
            sceneStatus = (int)SceneStatus.InGame;

            //스테이지바 내부 내용을 초기화해준다
            stageBar.RefreshStageBar();

            progressBar.gameObject.SetActive(true);
            tutorialBar.gameObject.SetActive(false);

            tutorialBar.gameObject.SetActive(false);
            Image_Title.gameObject.SetActive(false);
            text_BestScore.gameObject.SetActive(false);
            Image_BestScore.gameObject.SetActive(false);
            text_Score.gameObject.SetActive(true);


            //최고 점수 화면 표시
            text_BestScore.SetText("" + GDataBank.Instance.BestScore_LOCAL);

            StartCoroutine(GSoundController.Instance.SoundUp());

            //게임 시작 사운드 플레이
            GSoundController.Instance.inGameStartSound.Play();
            
        }
    }
}
