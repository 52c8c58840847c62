/*
 * Per-level seconds that ResultRecordCanvas adds to a record's total for each scoring factor.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/MainGame/ScoreThreshold")]
public class ScoreThresholdAsset : ScriptableObject
{
    public float addTimePerContinue;
    public float addTimePerDetected;
    public float addTimePerDifficulty;
    public float addTimePerPenalty;
}
