/*
 * Sets this object's Canvas world camera to Camera.main in Awake and again after every scene load
 * while the component is enabled.
 */
using UnityEngine;

public class AttachMainCamera : MonoBehaviour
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
        this.GetComponent<Canvas>().worldCamera = Camera.main;
    }
}
