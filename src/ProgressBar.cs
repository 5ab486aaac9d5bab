using UnityEngine;
using UnityEngine.UI;

//진척도에 대한 바
public class ProgressBar : MonoBehaviour
{
    //start 위치
    public float startZ;

    //fill 이미지
    public Image fillProduct;

    //max 위치
    public float endZ;

    //진행된 정도
    public float playerZ;

    private void Awake()
    {
        //출발지점과 도착지점을 return 해준다
        Synchronize();
    }

    //생성될 시 출발지점과 도착지점을 return 해준다
    void Synchronize()
    {
        // Update reads these again every frame, so the bar follows the values in GDataBank.
        startZ = GDataBank.Instance.startLandposZ;
        endZ = GDataBank.Instance.lastLandposZ;
        playerZ = GDataBank.Instance.playerPositionfromStart;
    }

    private void Update()
    {
        Synchronize();

        //현재 위치
        float nowWay = endZ - startZ;

        //fill product
        fillProduct.fillAmount = playerZ / nowWay;
    }
}
