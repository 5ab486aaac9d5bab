/*
 * Shows stage progress as current and next stage numbers plus a row of stack images.
 * RefreshStageBar reads PresentStage_LOCAL and stageStack from GDataBank, updates the text, and
 * fills images 0 through stageStack. ReturnAllRects sets every image to its empty sprite, with the
 * large one on the last image.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class StageBar : MonoBehaviour
{
    //스테이지 스택
    public Image[] stageStackRects;

    //TEXT__Tally
    public TextMeshProUGUI text_presentStage;
    public TextMeshProUGUI text_nextStage;

    //config
    public Sprite fillStatus_small;
    public Sprite emptyStatus_small;
    
    public Sprite fillStatus_large;
    public Sprite emptyStatus_large;

    private void Awake()
    {
        //set native size
        for(int a = 0; a < stageStackRects.Length; a++)
        {
            stageStackRects[a].SetNativeSize();
        }
    }

    public void RefreshStageBar()
    {
        //refresh text
        int presentStage = GDataBank.Instance.PresentStage_LOCAL;
        int stageStack = GDataBank.Instance.stageStack;

        TextStageOfStageBar(presentStage);

        //set rect
        if(stageStack < stageStackRects.Length)
        {
            SetRectLightTill(stageStack);
        }
    }

    //stage text of stage bar
    public void TextStageOfStageBar(int presentStage)
    {
        text_presentStage.SetText(presentStage.ToString());
        text_nextStage.SetText((presentStage + 1).ToString());
    }

    //initialize rects
    public void ReturnAllRects()
    {
        for(int a = 0; a < stageStackRects.Length; a++)
        {
            if(a == stageStackRects.Length - 1)
            {
                stageStackRects[a].sprite = emptyStatus_large;

            }
            else
            {
                stageStackRects[a].sprite = emptyStatus_small;

            }
        }
    }

    //n번 째 rect를 set
    void SetRectLightTill(int n)
    {
        for (int a = 0; a <= n; a++)
        {            
            // Only the last image, and only when it is the target n, gets the large sprite. With
            // five images and n=4, images 0-3 get small sprites and image 4 gets the large one.
            if (a == n && a == stageStackRects.Length - 1)
            {
                stageStackRects[a].sprite = fillStatus_large;
            }
            else
            {
                stageStackRects[a].sprite = fillStatus_small;                
                
            }
            // Resizes the image to its new sprite.
            stageStackRects[a].SetNativeSize();
        }
    }
}
