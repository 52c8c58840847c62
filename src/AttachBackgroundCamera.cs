/*
 * Sets this object's Canvas world camera to the camera tagged BackgroundCamera in Awake and after
 * every scene load while the component is enabled.
 */
using UnityEngine;

public class AttachBackgroundCamera : MonoBehaviour
{
    private void Awake()
    {
        Attach();
    }
    private void OnEnable()
    {
        AddressableSceneManager.instance.onSceneLoaded += Attach;
    }

    private void OnDisable()
    {
        AddressableSceneManager.instance.onSceneLoaded -= Attach;
    }

    private void Attach()
    {
        this.GetComponent<Canvas>().worldCamera = GameObject.FindWithTag("BackgroundCamera").GetComponent<Camera>();
    }
}
