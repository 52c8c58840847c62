/*
 * Destroys its GameObject on Awake when a string statistic matches a serialized value under the
 * chosen comparison, and keeps it otherwise.
 */
using UnityEngine;

public class ConditionalDeleter : MonoBehaviour
{
    [SerializeField]
    Compare compareType = Compare.Equal;
    [SerializeField]
    string stat;
    [SerializeField]
    string compare;

    private void Awake()
    {
        switch(compareType)
        {
            case Compare.OrLess:
                // Values are ordered with string CompareTo, not numerically; the object survives
                // when the stat sorts after compare, so it is destroyed when stat <= compare.
                if (StatisticsCounter.instance.GetValue(stat).CompareTo(compare) > 0)
                    return;
                break;
            case Compare.Equal:
                if (StatisticsCounter.instance.GetValue(stat).CompareTo(compare) != 0)
                    return;
                break;
            case Compare.OrMore:
                if (StatisticsCounter.instance.GetValue(stat).CompareTo(compare) < 0)
                    return;
                break;
            case Compare.NotEqual:
                if (StatisticsCounter.instance.GetValue(stat).CompareTo(compare) == 0)
                    return;
                break;
        }
        // Reached only when no case returned early.
        Destroy(gameObject);
    }

    public enum Compare
    {
        OrLess,
        Equal,
        OrMore,
        NotEqual
    }
}
