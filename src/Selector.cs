using UnityEngine;

/// <summary>
/// Menu cursor laid over the selected item.
/// </summary>
public class Selector : MonoBehaviour
{
    public void Set(Vector3 position, Vector2 size)
    {
        var rectTransform = (RectTransform)transform;
        rectTransform.position = position;
        rectTransform.sizeDelta = size;
    }
}
