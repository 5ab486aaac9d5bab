/*
 * Builds a stage procedurally as one long Z-ordered chain of lands, with scenery on both sides.
 * MapAutoMake clears the prefab list, fills it from the current stage, places the start land,
 * spawns each listed land one per short wait, then places the last land. Every placement reads and
 * moves the shared spawnPoint field, so these calls must run in this order. BackgroundMapMake also
 * moves spawnPoint, and MapMake undoes that shift afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GStageMaker : MonoBehaviour
{
    #region Variables 
    [HideInInspector] public GameObject startLandPrefab, lastLandPrefab;
    public Transform backgroundObjectParent, landParent;
    public GameObject[] landPrefab, backgroundPrefab;
    public GameObject[] pinGroup_lastLand;
    public GameObject boostPrefab;
    public List<int> prefabList;
    public GameObject nowStartLand, nowLastLand;

    [HideInInspector] public Vector3 spawnPoint = Vector3.zero;
    [HideInInspector] public int initialStageLevel = 2;
    int mapRandom = 0;

    /// <summary>
    /// Found lazily on first access through FindObjectOfType; if no instance exists, the getter
    /// logs and returns null.
    /// </summary>
    static GStageMaker _instance = null;
    public static GStageMaker Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GStageMaker)) as GStageMaker;
                if (_instance == null)
                {
                    Debug.Log("싱글톤 예외발생");
                }
            }
            return _instance;
        }
    }

    [HideInInspector] public GameObject perfectSprite;
    public int backgroundDistance = 8, centerDistance = 8;

    /// <summary>
    /// Each min/max pair sets how far the next land drops in Y; int Random.Range excludes the max.
    /// </summary>
    public int shortSpectrum_RandomMinY_nextLandY, shortSpectrum_RandomMaxY_nextLandY, normalSpectrum_RandomMinY_nextLandY, normalSpectrum_RandomMaxY_nextLandY, deepSpectrum_RandomMinY_nextLandY, deepSpectrum_RandomMaxY_nextLandY, deepSpectrumPercent;

    private bool isDeepSpectrum;
    #endregion

    /// <summary>
    /// The number of lands grows with the stage: ratio = stage/40, capped at 1. At stage 20 the
    /// ratio is 0.5, giving Lerp(10,100,0.5) = 55 entries. From stage 40 on there are always 100,
    /// and Lerp clamps any lower stage to 10.
    /// </summary>
    void MaplistMake(int m_stageNum, int m_stageStack)
    {
        float ratio = GDataBank.Instance.PresentStage_LOCAL / 40f;

        if (ratio>1)
        {
            ratio = 1f;
        }

        int amount = (int)Mathf.Lerp(10f,100, ratio);
        
        for (int i = 0; i < amount; i++)
        {
            prefabList.Add(RandomINT_useStage_StageStack(m_stageNum, m_stageStack));
        }
    }

    /// <summary>
    /// Returns a land prefab index, where later stages unlock more prefabs. A stage stack of 4
    /// allows one extra prefab; for example, stage 2 with stack 4 picks from 0..4. The range is
    /// capped at landPrefab.Length so the index stays valid.
    /// </summary>
    int RandomINT_useStage_StageStack(int m_stageNum,int m_stageStack)
    {

        if (m_stageStack== 4)
        {
            int landRange = m_stageNum + 3;

            if (landRange>landPrefab.Length)
            {
                landRange = landPrefab.Length;
            }
            return Random.Range(0, landRange);

        }
        else
        {
            int landRange = m_stageNum + 2;

            if (landRange>landPrefab.Length)
            {
                landRange = landPrefab.Length;
            }
            return Random.Range(0, landRange);
        }
    }



    /// <summary>
    /// Spawns makeAmount copies of one land prefab in a row. Each copy is centred at spawnPoint
    /// plus half its Z size, and its die volume gets that size as its depth. Background rows are
    /// then added, and spawnPoint moves down and forward to where the next land should start.
    /// </summary>
    void MapMake(int numberToMaken)
    {
        int makeAmount = landPrefab[numberToMaken].GetComponent<LandInformation>().makeAmount;

        for (int i = 0; i < makeAmount; i++)
        {
            GameObject nowMaked = Instantiate(landPrefab[numberToMaken], spawnPoint, Quaternion.identity);
            float landSize;

            if (nowMaked.GetComponent<MeshCollider>() != null)
            { 
                landSize = nowMaked.GetComponent<MeshCollider>().bounds.size.z;
                // Set before DieCollider.Start runs, which uses it to size the kill volume.
                nowMaked.transform.GetComponentInChildren<DieCollider>().length = landSize;
            }
            else
            {
                landSize = nowMaked.GetComponent<BoxCollider>().bounds.size.z;
                nowMaked.transform.GetComponentInChildren<DieCollider>().length = landSize;
            }

            spawnPoint = spawnPoint + new Vector3(0, 0, landSize * 0.5f);
            nowMaked.transform.position = spawnPoint;
            // randomX is an int, so the integer Random.Range is used and the X offset falls in
            // [-randomX, randomX).
            nowMaked.transform.position = new Vector3(Random.Range(-nowMaked.GetComponent<LandInformation>().randomX, nowMaked.GetComponent<LandInformation>().randomX), nowMaked.transform.position.y, nowMaked.transform.position.z);
            nowMaked.transform.SetParent(landParent);

            // spawnPoint now sits at the far end of this land, which is where BackgroundMapMake
            // starts placing rows.
            spawnPoint = new Vector3(spawnPoint.x, spawnPoint.y, spawnPoint.z + (landSize) * 0.5f);
            BackgroundMapMake(landSize, spawnPoint);

            int nextLandYsub;
            // Spring lands (type 1) always use the short drop range; other lands use the deep
            // range with a deepSpectrumPercent chance and otherwise the normal range.
            if (nowMaked.GetComponent<LandInformation>().thisType == 1)//스프링에서는 최소 0.1값 상상 아니면 이상함 주의
            {
                
                nextLandYsub = Random.Range(shortSpectrum_RandomMinY_nextLandY, shortSpectrum_RandomMaxY_nextLandY);

            }
            else
            {

                if (GetSuccessCheckAsPercent(deepSpectrumPercent))
                {
                    isDeepSpectrum = true;
                }
                else
                {
                    isDeepSpectrum = false;
                }
                
                if (isDeepSpectrum)
                {
                    nextLandYsub = Random.Range(deepSpectrum_RandomMinY_nextLandY, deepSpectrum_RandomMaxY_nextLandY);
                }
                else
                {
                    nextLandYsub = Random.Range(normalSpectrum_RandomMinY_nextLandY, normalSpectrum_RandomMaxY_nextLandY);
                }
                
                
               
            }

            // BackgroundMapMake moved Z back by backgroundDistance once per row, for
            // (int)(landSize/bd)+1 rows. This term adds exactly that back: with landSize 20 and bd
            // 8 there are 3 rows (24 back), and (2*8)+8 = 24. nextLandZ then adds the gap, Y
            // drops, and X returns to 0 because the background loop left it at an outer column.
            spawnPoint = new Vector3(0, spawnPoint.y - nextLandYsub, spawnPoint.z + (int)(landSize / backgroundDistance) * backgroundDistance + backgroundDistance + nowMaked.GetComponent<LandInformation>().nextLandZ);


        }
    }

    /// <summary>
    /// Places scenery in rows starting from mapMakeStartPos and walking backwards in Z. Each row
    /// has four objects at X = -2, -1, +1 and +2 times centerDistance; j == 2 would be X = 0, so
    /// the centre lane stays empty. The row count is (int)(landSize/backgroundDistance)+1 because i
    /// starts at -1. This writes the shared spawnPoint field directly.
    /// </summary>
    void BackgroundMapMake(float landSize, Vector3 mapMakeStartPos)
    {
        for (int i = -1; i < (int)(landSize / backgroundDistance); i++)
        {
            for (int j = 0; j < 5; j++)
            {
                if (j != 2)
                {
                    int xPosSet = (j - 2) * centerDistance;
                    spawnPoint = new Vector3(xPosSet, spawnPoint.y, spawnPoint.z);
                    GameObject nowMaked = Instantiate(backgroundPrefab[mapRandom], spawnPoint, Quaternion.identity);
                    // Both bounds are negative, so each scenery object sits well below the land
                    // path.
                    int yOffset = Random.Range(-20, -70);
                    nowMaked.transform.position = new Vector3(nowMaked.transform.position.x, nowMaked.transform.position.y + yOffset, nowMaked.transform.position.z);
                    nowMaked.transform.SetParent(backgroundObjectParent);
                }

            }

            spawnPoint = new Vector3(spawnPoint.x, spawnPoint.y, spawnPoint.z - backgroundDistance);
        }
    }

    /// <summary>
    /// Places the final land, turned 180° about Y, just past the current spawnPoint and pulled back
    /// 1 unit. It records the Z of the land's far end in the data bank.
    /// </summary>
    void MakeLastLand()
    {
        
        GameObject nowMaked = Instantiate(lastLandPrefab, spawnPoint, Quaternion.Euler(new Vector3(0, 180, 0)));
        float lastLandSize = nowMaked.GetComponent<BoxCollider>().bounds.size.z;
        spawnPoint = new Vector3(spawnPoint.x, spawnPoint.y, spawnPoint.z +( lastLandSize/2));
        nowMaked.transform.position = spawnPoint - new Vector3(0, 0, 1f);//background조정.
        nowMaked.transform.SetParent(landParent);

        nowLastLand = nowMaked;
        GDataBank.Instance.lastLandposZ = (nowMaked.transform.position.z + lastLandSize / 2f);
    }

    /// <summary>
    /// Places the start land 10 units back from where its centre would otherwise be. spawnPoint
    /// then moves to that land's far end and 10 units lower, so the first generated land starts
    /// below it.
    /// </summary>
    void MakeStartLand()
    {
        
        GameObject nowMaked = Instantiate(startLandPrefab, spawnPoint, Quaternion.Euler(new Vector3(0, 180, 0)));
        float startLandSize = nowMaked.GetComponent<BoxCollider>().bounds.size.z;
        spawnPoint = new Vector3(spawnPoint.x, spawnPoint.y, spawnPoint.z + startLandSize / 2);
        Vector3 startLandSpawnPosition = new Vector3(0, 0, 10f);
        nowMaked.transform.position = spawnPoint - startLandSpawnPosition;
        nowMaked.transform.SetParent(landParent);
        spawnPoint = new Vector3(spawnPoint.x, spawnPoint.y - 10f, spawnPoint.z + startLandSize / 2 - startLandSpawnPosition.z);

        nowStartLand = nowMaked;
        // Stores the fixed 10-unit offset, not the land's world position.
        GDataBank.Instance.startLandposZ = startLandSpawnPosition.z;
    }

    /// <summary>
    /// Coroutine that generates the stage in order. spawnPoint is not reset here, so placement
    /// continues from its current value.
    /// </summary>
    public IEnumerator MapAutoMake()
    {
        // One background prefab is chosen per stage and used for every scenery object in it.
        mapRandom = Random.Range(0, backgroundPrefab.Length);

        prefabList.Clear();
        MaplistMake(GDataBank.Instance.PresentStage_LOCAL, GDataBank.Instance.stageStack);

        MakeStartLand();

        for (int i = 0; i < prefabList.Count; i++)
        {
            MapMake(prefabList[i]);
            // Waits between lands so generation spreads over frames instead of stalling one frame.
            yield return new WaitForSeconds(0.01f);
        }
        MakeLastLand();
    }

    /// <summary>
    /// Range(0,100) yields 0..99, and testing &lt;= p-1 is true for p values out of 100. For
    /// example, 30 succeeds on 0..29. A percent of 0 never succeeds, and 100 or more always does.
    /// </summary>
    bool GetSuccessCheckAsPercent(int m_percent)
    {
        if (UnityEngine.Random.Range(0,100) <= m_percent -1)
        {
            return true;
        }
        return false;
    }
}
