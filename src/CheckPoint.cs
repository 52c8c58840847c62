/*
 * Records this object as its area's check point when a Player-tagged collider enters the trigger
 * and that collider's IOpenable allows opening.
 */
using UnityEngine;

public class CheckPoint : MonoBehaviour
{
    AreaManager areaManager;
    string areaID;

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        var key = other.GetComponent<IOpenable>();
        if (key == null || !key.CanOpen())
        {
            return;
        }

        if (areaManager == null)
        {
            Init();
        }

        areaManager.SetCheckPoint(areaID, transform);
    }

    private void Init()
    {
        // Drops the first four characters of the parent's name, so "Area12" gives "12".
        areaID = transform.parent.name.Substring(4);

        areaManager = GameObject.FindWithTag("AreaManager").GetComponent<AreaManager>();
    }
}
