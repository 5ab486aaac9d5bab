using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// iOS 기기 대응 해상도 자동 scale을 적용하는 스크립트
/// </summary>
public class ResolutionManager : MonoBehaviour
{
    /// <summary>
    /// 목표 width ex) 1080
    /// </summary>
    public float targetWidth;
    /// <summary>
    /// 목표 height ex) 1920
    /// </summary>
    public float targetHeight;
    private float targetStandardResoultion;
    public CanvasScaler canvasScaler;

    private void Awake()
    {
        // 에디터에서 iPhone 기기 상에서 컨텐츠 제작을 할 때 주의 사항
        // Android 기기에서 사용하는 Canvas Scaler는 항상 최대 또는 최소 해상도에 기반해서 scale 설정을 해야 함
        // Script로 해상도 종횡비 측정을 하는 것이 의미가 없음
        // Script를 Release하거나 Editor에서 해당 Script를 비활성화 시키고 작업하거나 해야함
        if (Application.platform != RuntimePlatform.Android)
        {
            // Runs on every platform except Android, including the editor.
            ApplyAutoIosScale();
        }
    }

    /// <summary>
    /// iPhoneX 이상 Notch 기기 대응 scale 조정
    /// </summary>
    private void ApplyAutoIosScale()
    {
        // default값 설정(width 1080)
        // 목표 width와 height값이 존재할 경우 targetStandardResolution을 계산해서 set하고
        // 존재하지 않을 경우 1920:1080으로 set
        if (targetHeight != 0 && targetWidth != 0)
        {
            // Height over width, for example 1920/1080 ≈ 1.78.
            targetStandardResoultion = targetHeight / targetWidth;
        }
        else
        {
            // default 1920/1080 xperia z
            targetStandardResoultion = 1920f / 1080f;
        }

        // present screen resolution 9/18.5 (ex. iPhone X)
        float nowScreenResolution = (float)Screen.height / Screen.width;

        // A screen at least as tall as the target (for example 2436/1125 ≈ 2.17) matches width
        // (0); a wider screen matches height (1).
        if (targetStandardResoultion <= nowScreenResolution)
        {
            // default 1920/1080
            // ex)1080, 1920
            canvasScaler.matchWidthOrHeight = 0;
        }
        else
        {
            // 1080, 2278.444 (ex. iPhone X)
            canvasScaler.matchWidthOrHeight = 1;
        }
    }
}
