/*
 * Shows the acid density as a percentage and drives the fog from it. Each frame the shown value
 * eases toward the AcidManager target at speed units per second. The text, the fog's target rate
 * and the text colour are refreshed only every updateTime seconds, and only when the value moved
 * since the last refresh. Init runs on every scene load and resets the display and the fog to
 * zero.
 */
using UnityEngine;
using TMPro;

public class AsidDensityViewer : MonoBehaviour
{
    [SerializeField] private GameEventAsset gameEvent;      // ゲームイベント
    [SerializeField] private AcidManager acidManager;
    [SerializeField] private AcidFog acidFog;
    private TextMeshProUGUI text;
    /// <summary>
    /// TextMeshPro rich text: the percent sign follows the number at half size.
    /// </summary>
    string tail = "<size=50%>%";
    [SerializeField] private Gradient color;// 文字色
    [SerializeField] private float speed;// 数値変化の演出速度
    [SerializeField] private float updateTime;	// 文字情報の更新間隔
    private float currentTime;// 現在時間
    private float currentDensity;// 現在の濃度
    /// <summary>
    /// False means the eased value has changed but the text and fog have not caught up yet.
    /// </summary>
    private bool isFliped = false;// 文字情報が更新されたかどうか

    private void Init()
    {
		currentDensity = 0;
        acidFog.targetAlphaRate = 0;
        text.text = currentDensity.ToString("F2") + tail;
        text.color = color.Evaluate(acidFog.targetAlphaRate);
        isFliped = true;
    }

    private void OnEnable()
    {
        AddressableSceneManager.instance.onSceneLoaded += Init;
    }

    private void OnDisable()
    {
        AddressableSceneManager.instance.onSceneLoaded -= Init;
    }

    private void Awake()
    {
        text = GetComponent<TextMeshProUGUI>();
        text.text = currentDensity.ToString("F2") + tail;
    }

    private void Update()
    {
        // 変化ありだった場合
        if(!Mathf.Approximately(acidManager.targetAcidDensity, currentDensity))
        {
            if(acidManager.targetAcidDensity > currentDensity)
            {
                currentDensity += speed * Time.deltaTime;
                if(currentDensity >= acidManager.targetAcidDensity)
                {
                    currentDensity = acidManager.targetAcidDensity;
                }
            }
            else
            {
                currentDensity -= speed * Time.deltaTime;
                if(currentDensity <= acidManager.targetAcidDensity)
                {
                    currentDensity = acidManager.targetAcidDensity;
                }
            }
            // Marks a redraw as pending for the next interval tick.
            isFliped = false;
        }
        currentTime += Time.deltaTime;
        // 文字情報の更新タイミング
        if(currentTime >= updateTime)
        {
            if(!isFliped)
            {
                text.text = currentDensity.ToString("F2") + tail;
                // The fog and gradient take 0 to 1, so a density of 37.5 shows "37.50" and sets a
                // fog rate of 0.375.
                acidFog.targetAlphaRate = currentDensity / 100;
                text.color = color.Evaluate(acidFog.targetAlphaRate);
                isFliped = true;
            }
            // The interval timer restarts whether or not anything was redrawn.
            currentTime = 0;
        }
    }
}
