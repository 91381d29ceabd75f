/*
 * Scatters star objects over repeating cycles while spinning a sphere. FixedUpdate first assigns
 * each of PerSecondStarMaxCount stars to a random step from 0 to 49. It then walks through the
 * steps and spawns each step's stars from the pool. A reset step rerolls the plan.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using UnityEngine.UI;

public class ShiningStarMaker : MonoBehaviour
{
    public GameObject ShiningStarObj;
    public GameObject shpereObj;

    public int PerSecondStarMaxCount;
    int timerCount = 0;

    bool initDone = false;

    readonly string Shining_Star = "Shining_Star";

    List<GameObject> m_ShiningStarObjList = new List<GameObject>();

    float rotationTime = 1f;
    float randMin = -70f;
    float randMax = 70f;

    /// <summary>
    /// Maps a step index from 0 to 49 to the number of stars spawned at that step. For example,
    /// rolls of 7, 7 and 20 give {7: 2, 20: 1}.
    /// </summary>
    Dictionary<int, int> starDictionary = new Dictionary<int, int>();

    void Start()
    {

    }

    void Update()
    {
        shpereObj.transform.Rotate(0, 0, rotationTime);
    }

    private void FixedUpdate()
    {
        if (timerCount < 50)
        {
            if (!initDone)
            {
                for (int i = 0; i < PerSecondStarMaxCount; i++)
                {
                    int randNum = Random.Range(0, 50);
                    if (starDictionary.ContainsKey(randNum))
                    {
                        starDictionary[randNum]++;
                    }
                    else
                        starDictionary.Add(randNum, 1);
                }
                initDone = true;
            }

            if (starDictionary.ContainsKey(timerCount))
            {
                for (int i = 0; i < starDictionary[timerCount]; i++)
                {
                    var starObj = PoolManager.Instance.SpawnInList(Shining_Star, ShiningStarObj, m_ShiningStarObjList);
                    // Each star lands at a random point in the square from -70 to 70 on x and y,
                    // with z at 0.
                    starObj.transform.localPosition = new Vector3(Random.Range(randMin, randMax), Random.Range(randMin, randMax), 0);
                    starObj.SetActive(true);
                }
            }

            timerCount++;
        }
        else
        {
            // This reset step spawns nothing, so a full cycle takes 51 fixed steps.
            initDone = false;
            timerCount = 0;
            starDictionary.Clear();
        }
    }
}
