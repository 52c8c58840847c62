/*
 * Shows a level's record as a total time: the clear time plus ScoreThresholdAsset seconds for
 * continues, detections, CASUAL difficulty and special penalties. SetResult fills every text.
 * MainLoop, which callers yield on, fades in, waits for Fire or Cancel, plays a sound and fades
 * out.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using TMPro;

public class ResultRecordCanvas : MonoBehaviour
{
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private float fadeTime;
    [SerializeField] private TextMeshProUGUI levelText;
    [SerializeField] private TextMeshProUGUI difficulty;
    [SerializeField] private TextMeshProUGUI difficultyScoreText;
    [SerializeField] private ResultItem[] items;
    [SerializeField] private TextMeshProUGUI special;
    [SerializeField] private TextMeshProUGUI specialScoreText;
    [SerializeField] private TextMeshProUGUI totalRankText;

    [Serializable]
    public class ResultItem
    {
        public string statsKey;
        public TextMeshProUGUI value;
        public TextMeshProUGUI nextValue;
    }

    private void Awake()
    {
        // Starts invisible so nothing shows before FadeIn.
        canvasGroup.alpha = 0;
    }

    public void SetResult(int levelNum, ScoreThresholdAsset scoreThreshold)
    {
        // タイムの表示
        float baseScore = float.Parse(StatisticsCounter.instance.GetValue($"{levelNum}{items[0].statsKey}"), CultureInfo.InvariantCulture);
        // Stats are keyed by the level number followed by each item's key, so items needs at least
        // three entries.
        items[0].value.text = Float2Time(baseScore);

        // コンテニュー数の表示
        items[1].value.text = StatisticsCounter.instance.GetValue(levelNum + items[1].statsKey);
        // The count is read back from the text just set; with addTimePerContinue 30 and 2
        // continues this adds 60 s.
        float score = scoreThreshold.addTimePerContinue * int.Parse(items[1].value.text);
        items[1].nextValue.text = Float2Time(score);
        baseScore += score;

        // 見つかった回数の表示
        items[2].value.text = StatisticsCounter.instance.GetValue(levelNum + items[2].statsKey);
        score = scoreThreshold.addTimePerDetected * int.Parse(items[2].value.text);
        items[2].nextValue.text = Float2Time(score);
        baseScore += score;

        // 難易度ボーナス
        difficulty.text = StatisticsCounter.instance.GetValue(levelNum + "Difficulty");
        // Only the exact text CASUAL earns the difficulty time; any other value adds 0.
        score = difficulty.text == "CASUAL" ? scoreThreshold.addTimePerDifficulty : 0f;
        difficultyScoreText.text = Float2Time(score);
        baseScore += score;

        // スペシャルスコア
        special.text = StatisticsCounter.instance.GetValue(levelNum + "Special");
        // Each of " SPIRIT " and " MUTE " in the record's special text counts as one penalty, as
        // GameClearCanvas wrote them, so the count is 0, 1 or 2.
        int count = special.text.Contains(" SPIRIT ") ? 1 : 0;
        count += special.text.Contains(" MUTE ") ? 1 : 0;
        score = scoreThreshold.addTimePerPenalty * count;
        specialScoreText.text = Float2Time(score);
        baseScore += score;

        // トータルランクの計算
        totalRankText.text = "TOTAL: " + Float2Time(baseScore);

        // レベルの表示
        levelText.text = "LEVEL " + char.ConvertFromUtf32(65 + levelNum);
    }

    public IEnumerator MainLoop()
    {
        yield return StartCoroutine(FadeIn());
        yield return StartCoroutine(WaitKey());
        SoundManager.instance.Play("System", "Cancel");
        yield return StartCoroutine(FadeOut());
    }

    private IEnumerator FadeIn()
    {
        // Alpha is elapsed time over fadeTime, so with fadeTime 0.5 it is 0.5 after 0.25 s; a
        // fadeTime of 0 sets full alpha at once.
        for (float i = 0; i < fadeTime; i += Time.deltaTime)
        {
            canvasGroup.alpha = i / fadeTime;
            yield return null;
        }
        canvasGroup.alpha = 1f;
    }

    private IEnumerator FadeOut()
    {
        for (float i = fadeTime; i > 0; i -= Time.deltaTime)
        {
            canvasGroup.alpha = i / fadeTime;
            yield return null;
        }
        canvasGroup.alpha = 0;
    }

    private IEnumerator WaitKey()
    {
        do
        {
            // The check comes only after a yield, so a press on the frame the wait begins is
            // ignored.
            yield return null;
        }
        while (!Input.GetButtonDown("Fire") && !Input.GetButtonDown("Cancel"));
    }

    /// <summary>
    /// Formats seconds as hours:minutes;seconds.milliseconds with days folded into hours, so
    /// 90061.5 gives "25:01;01.500".
    /// </summary>
    private string Float2Time(float value)
    {
        TimeSpan ts = TimeSpan.FromSeconds(value);
        return (ts.Days * 24 + ts.Hours).ToString("00") + ":" + ts.Minutes.ToString("00") + ";" + ts.Seconds.ToString("00") + "." + ts.Milliseconds.ToString("000");
    }
}
