/*
 * Builds the stage-clear results screen and then plays its reveal sequence. DisplayResult reads
 * the raw clear time from the tagged Timer and adds time penalties for continues, detections,
 * casual difficulty and the spirit and mute options. It shows each part and the total, picks a
 * badge, and stores the run in StatisticsCounter when its total beats the saved one. MainLoop then
 * fades the FINISH text in and out and fades in the results, waiting for Fire between steps, and
 * finally tells GameMaster the game has ended.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameClearCanvas : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI finishText;// FINISH表示用テキスト
    [SerializeField] private CanvasGroup canvasGroup;// Canvasそのもの
    [SerializeField] private float fadeTime;// フェードインおよびフェードアウトの時間
    [SerializeField] private TextMeshProUGUI difficulty;// 難易度表示用テキスト
    [SerializeField] private TextMeshProUGUI difficultyScoreText;// 難易度スコア表示用テキスト

    [Serializable]
    public class ResultItem
    {
        public string statsKey;// 統計データキー
        public TextMeshProUGUI value;// 統計データ表示用テキスト
        public TextMeshProUGUI nextValue;// 加算時間表示用テキスト
    }
    /// <summary>
    /// Order matters: element 0 is the clear time, 1 the continue count and 2 the detection count.
    /// DisplayBadge also reads element 2.
    /// </summary>
    [SerializeField] private ResultItem[] items;// 各リザルトアイテム

    [SerializeField] private TextMeshProUGUI special;// 特殊挑戦表示用テキスト
    [SerializeField] private TextMeshProUGUI specialScoreText;// 特殊挑戦スコア表示用テキスト

    [SerializeField] private TextMeshProUGUI totalRankText;// トータルタイム表示用テキスト

    [SerializeField] private Image badge;// 獲得バッジ表示用イメージ
    [SerializeField] private Sprite[] badgeSprites;// バッジのスプライト
    [SerializeField] private Color[] badgeColors;// バッジのテキスト色
    [SerializeField] private TextMeshProUGUI badgeText;// バッジのテキスト

    // ゲームクリアCanvasの結果を表示する処理
    public void DisplayResult(int levelNum, ScoreThresholdAsset scoreThreshold)
    {
        float time = GameObject.FindWithTag("Timer").GetComponent<Timer>().GetTime();
        float score;
        items[0].value.text = Float2Time(time);// クリア時間

        items[1].value.text = StatisticsCounter.instance.GetValue(items[1].statsKey);// 被弾回数
        // The counter text must be a whole number for int.Parse. With 2 continues and 30 seconds
        // per continue, 60 seconds are shown and added to the total.
        score = scoreThreshold.addTimePerContinue * int.Parse(items[1].value.text);
        items[1].nextValue.text = Float2Time(score);
        time += score;

        items[2].value.text = StatisticsCounter.instance.GetValue(items[2].statsKey);// 被発見回数
        score = scoreThreshold.addTimePerDetected * int.Parse(items[2].value.text);
        items[2].nextValue.text = Float2Time(score);
        time += score;

        difficulty.text = GameConfig.instance.isManiac.Value ? "MANIAC" : "CASUAL";
        score = GameConfig.instance.isManiac.Value ? 0 : scoreThreshold.addTimePerDifficulty;
        difficultyScoreText.text = Float2Time(score);
        time += score;

        // Labels are padded with spaces, so using both spirit and mute gives " SPIRIT  MUTE ".
        // DisplayBadge compares against these exact strings.
        special.text = (GameConfig.instance.spirit.Value ? " SPIRIT " : "")
                        + (GameConfig.instance.mute.Value ? " MUTE " : "")
                        + (GameConfig.instance.classic.Value ? " CLASSIC " : "");
        if(special.text == "")
        {
            special.text = "NOT  USED";
        }
        // Classic is shown but not counted, so at most two penalties are added.
        int count = (GameConfig.instance.spirit.Value ? 1 : 0) + (GameConfig.instance.mute.Value ? 1 : 0);
        score = scoreThreshold.addTimePerPenalty * count;
        specialScoreText.text = Float2Time(score);
        time += score;

        totalRankText.text = "TOTAL: " + Float2Time(time);

        DisplayBadge(levelNum);

        if(IsNewRecord(levelNum, time))
        {
            StatisticsCounter.instance.SetValue(string.Format("{0}Difficulty", levelNum), difficulty.text);
            // The stored clear time is the raw timer value, while TotalTime keeps the total with
            // penalties. IsNewRecord compares against TotalTime.
            StatisticsCounter.instance.SetValue(string.Format("{0}ClearTime", levelNum), GameObject.FindWithTag("Timer").GetComponent<Timer>().GetTime());
            StatisticsCounter.instance.SetValue(string.Format("{0}ContinueCount", levelNum), items[1].value.text);
            StatisticsCounter.instance.SetValue(string.Format("{0}AlertCount", levelNum), items[2].value.text);
            StatisticsCounter.instance.SetValue(string.Format("{0}Special", levelNum), special.text);
            StatisticsCounter.instance.SetValue(string.Format("{0}TotalTime", levelNum), time);
        }

        StartCoroutine(MainLoop());
    }

    private IEnumerator MainLoop()
    {
        canvasGroup.alpha = 0;
        yield return StartCoroutine(TextFadeIn());// 「FINISH」の文字をフェードインさせる
        yield return StartCoroutine(WaitKey());
        yield return StartCoroutine(TextFadeOut());// 「FINISH」の文字をフェードアウトさせる
        yield return StartCoroutine(FadeIn());// Canvasをフェードインさせる
        yield return StartCoroutine(WaitKey());
        GameObject.FindWithTag("GameMaster").GetComponent<GameMaster>().OnGameEnd();
    }

    // 「FINISH」の文字列をフェードインさせるコルーチン
    private IEnumerator TextFadeIn()
    {
        Color color = finishText.color;
        float time;
        for(time = 0;time < fadeTime;time += Time.deltaTime)
        {
            color.a = time / fadeTime;
            // Color is a value type, so the edited copy has to be assigned back for the text to
            // change.
            finishText.color = color;
            yield return null;
        }
        // The last frame can stop short of fadeTime, so alpha is set to 1 explicitly. With a
        // fadeTime of 0 the loop is skipped and the text appears at once.
        color.a = 1;
        finishText.color = color;
    }

    // 「FINISH」の文字列をフェードアウトさせるコルーチン
    private IEnumerator TextFadeOut()
    {
        Color color = finishText.color;
        float time;
        for(time = fadeTime;time > 0;time -= Time.deltaTime)
        {
            color.a = time / fadeTime;
            finishText.color = color;
            yield return null;
        }
        color.a = 0;
        finishText.color = color;
    }

    // Canvasをフェードインさせるコルーチン
    private IEnumerator FadeIn()
    {
        float time;
        for(time = 0;time < fadeTime;time += Time.deltaTime)
        {
            canvasGroup.alpha = time / fadeTime;
            yield return null;
        }
        canvasGroup.alpha = 1;
    }

    // Fireボタンを押すまで待機するコルーチン
    private IEnumerator WaitKey()
    {
        // Yielding before the check means the Fire press that ended the previous wait cannot also
        // end this one, since that press is reported only in its own frame.
        do
        {
            yield return null;
        }while(!Input.GetButtonDown("Fire"));
    }

    // 獲得したバッジを表示する処理
    private void DisplayBadge(int levelNum)
    {
        // The badge requires that neither spirit nor mute was used; classic alone is allowed.
        if((special.text == "NOT  USED") || (special.text == " CLASSIC "))
        {
            // It also requires no detections and a kill count of "0". badgeSprites and badgeColors
            // need at least three entries.
            if((items[2].value.text == "0") && (StatisticsCounter.instance.GetValue("TempKillCount") == "0"))
            {
                if(difficulty.text == "MANIAC")
                {
                    badge.sprite = badgeSprites[2];
                    badgeText.color = badgeColors[2];
                    badgeText.text = "NOKILL NODETECTED";
                    // The flag is written only while the stored text reads "false", so an earned
                    // badge is not written again.
                    if(StatisticsCounter.instance.GetValue(string.Format("{0}NokillNoalertMANIAC", levelNum)) == "false")
                    {
                        StatisticsCounter.instance.SetValue(string.Format("{0}NokillNoalertMANIAC", levelNum), true);
                    }
                }
                else
                {
                    badge.sprite = badgeSprites[1];
                    badgeText.color = badgeColors[1];
                    badgeText.text = "NOKILL NODETECTED";
                    if(StatisticsCounter.instance.GetValue(string.Format("{0}NokillNoalertCASUAL", levelNum)) == "false")
                    {
                        StatisticsCounter.instance.SetValue(string.Format("{0}NokillNoalertCASUAL", levelNum), true);
                    }
                }
                return;
            }
        }
        badge.sprite = badgeSprites[0];
        badgeText.color = badgeColors[0];
        badgeText.text = "CLEARED";
    }

    private bool IsNewRecord(int levelNum, float totalTime)
    {
        // A difficulty of "-" or a clear time of "0" counts as no saved run, so any total becomes
        // the record.
        if((StatisticsCounter.instance.GetValue(string.Format("{0}Difficulty", levelNum)) == "-")
            || (StatisticsCounter.instance.GetValue(string.Format("{0}ClearTime", levelNum)) == "0"))
        {
            return true;
        }
        // Lower totals win, and an equal total is not a new record. The saved value is parsed with
        // the invariant culture.
        if(float.Parse(StatisticsCounter.instance.GetValue(string.Format("{0}TotalTime", levelNum)), CultureInfo.InvariantCulture) > totalTime)
        {
            return true;
        }
        return false;
    }

    // 実数をタイムに変換する処理
    // 書式：24:59;59.999
    private string Float2Time(float value)
    {
        // Days are folded into the hour field. 90061.5 seconds is 1 day, 1 hour, 1 minute and 1.5
        // seconds, and it prints as "25:01;01.500".
        TimeSpan t = TimeSpan.FromSeconds(value);
        return (t.Days * 24 + t.Hours).ToString("00") + ":" + t.Minutes.ToString("00") + ";" + t.Seconds.ToString("00") + "." + t.Milliseconds.ToString("000");
    }
}
