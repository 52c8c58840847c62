/*
 * A base menu item that is disabled from Awake and listens for Fire only while enabled, invoking
 * submitEvent on each press; Menu enables just the selected item, so only that item reacts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class MenuItemScript : MonoBehaviour
{
    [SerializeField]
    protected string descriptionKey;
    /// <summary>
    /// メニュー内容が変わる時に実行
    /// </summary>
    [SerializeField]
    protected UnityEvent submitEvent;

    public virtual void SetDescriptionKey(DescriptionText description) => description.SetKey(descriptionKey);

    protected virtual void Awake() => enabled = false;

    protected virtual void OnEnable() => StartCoroutine(WaitInput());

    /// <summary>
    /// Stops the WaitInput loop started in OnEnable.
    /// </summary>
    protected virtual void OnDisable() => StopAllCoroutines();

    protected virtual IEnumerator WaitInput()
    {
        while (true)
        {
            yield return null;
            if (Input.GetButtonDown("Fire"))
                submitEvent?.Invoke();
        }
    }
}
