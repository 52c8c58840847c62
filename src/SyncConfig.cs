/*
 * Makes a GameObject's components follow the listed settings, registering for each on enable,
 * which applies current values at once, and unregistering on disable.
 */
using UnityEngine;

public class SyncConfig : MonoBehaviour
{
    [SerializeField] EDataName[] dataNames;

    void OnEnable()
    {
        for (int i = 0; i < dataNames.Length; i++)
        {
            GameConfig.instance.RegistListener(dataNames[i], gameObject);
        }
    }
    void OnDisable()
    {
        for (int i = 0; i < dataNames.Length; i++)
        {
            GameConfig.instance.UnregistListener(dataNames[i], gameObject);
        }
    }
}
