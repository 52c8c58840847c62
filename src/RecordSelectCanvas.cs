/*
 * Opens a level's record. The result canvas is created on first use and reused, filled with
 * scoreThresholds[levelNum], so levelNum must index that array. DisplayResult hides this menu,
 * runs the result screen until it closes, then shows the menu again.
 */
using System.Collections;
using UnityEngine;

public class RecordSelectCanvas : BaseCanvas
{
    [SerializeField] private GameObject resultRecordCanvas;
    private ResultRecordCanvas resultInstance;
    [SerializeField] private ScoreThresholdAsset[] scoreThresholds;

    public void ShowResult(int levelNum)
    {
        if (resultInstance == null)
        {
            resultInstance = Instantiate(resultRecordCanvas).GetComponent<ResultRecordCanvas>();
        }
        resultInstance.SetResult(levelNum, scoreThresholds[levelNum]);
        StartCoroutine(DisplayResult());
        SoundManager.instance.Play("System", "OK");
    }

    private IEnumerator DisplayResult()
    {
        yield return StartCoroutine(HideCanvas());
        yield return StartCoroutine(resultInstance.MainLoop());
        StartCoroutine(ShowCanvas());
    }
}
