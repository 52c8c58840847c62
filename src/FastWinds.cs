/*
 * Plays a looping three-step wind effect by enabling child Images one at a time and then hiding
 * all of them. Each step takes about timeBlink divided by speed seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class FastWinds : MonoBehaviour
{
    private Image[] winds;
    [SerializeField] private float speed;// 変化の速さ
    [SerializeField] private float timeBlink;// 色が変わるまでの時間
    private float tempTime;
    private int index;

    private void Awake()
    {
        // Holds the first three children in order, and element 0 is shown first.
        winds = new Image[3];
        for(int i = 0;i < transform.childCount;i++)
        {
            winds[i] = transform.GetChild(i).GetComponent<Image>();
        }
    }

    private void OnEnable()
    {
        winds[0].enabled = true;
        index = 1;
        tempTime = 0;
    }

    private void OnDisable()
    {
        for(int i = 0;i < winds.Length;i++)
        {
            winds[i].enabled = false;
        }
    }

    private void Update()
    {
        tempTime += speed * Time.deltaTime;
        if(tempTime > timeBlink)
        {
            if(index == 3)
            {
                for(int i = 0;i < winds.Length;i++)
                {
                    winds[i].enabled = false;
                }
            }
            else
            {
                winds[index].enabled = true;
            }
            // Index cycles 1, 2, 3, 0. Steps 1 and 2 reveal another child, step 3 hides all of
            // them, and step 0 shows the first one again.
            index = (index + 1) % 4;
            tempTime = 0;
        }
    }
}
