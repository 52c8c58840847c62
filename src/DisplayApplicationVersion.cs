/*
 * On wake, fills the attached Text with the application version and company name.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayApplicationVersion : MonoBehaviour
{
    private Text text;

    private void Awake()
    {
        text = GetComponent<Text>();
        text.text = "ver. " + Application.version + " © " + Application.companyName;
    }
}
