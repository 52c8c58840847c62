/*
 * Turns the horizontal axis into discrete steps: GetAxisDown reports a fresh press, repeats while
 * held, and ignores a direction already held on enable until it is released.
 */
using TMPro;
using UnityEngine;

public abstract class ConfigMenuItem : MenuItemScript
{
    protected TextMeshProUGUI _text;

    private float inputDownInterval = 0.4f;
    protected float inputPressInterval = 0.06f;
    protected float axis;
    private bool flgAxis;
    private bool flgInput;
    private float firstInputTime;

    protected abstract void Init();
    protected abstract void SetText();

    protected override void Awake()
    {
        base.Awake();
        _text = GetComponent<TextMeshProUGUI>();
        firstInputTime = Time.time;
        Init();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        flgAxis = true;
        flgInput = true;
    }

    protected bool GetAxisDown()
    {
        var oldAxis = axis;
        axis = Input.GetAxisRaw("Horizontal");

        // Mathf.Sign(0) is 1, so this also catches a direct flip such as -1 to 1 between frames,
        // making it a fresh press.
        if (Mathf.Sign(axis) != Mathf.Sign(oldAxis))
        {
            flgAxis = false;
        }

        if (!Mathf.Approximately(axis, 0f))
        {
            if (flgInput)
            {
                return false;
            }

            if (flgAxis)
            {
                return GetAxisPress();
            }
            else
            {
                firstInputTime = Time.unscaledTime;
                return flgAxis = true;
            }
        }
        else 
        {
            if (flgInput)
            {
                flgInput = false;
            }
            return flgAxis = false;
        }
    }
    private bool GetAxisPress()
    {
        // With the defaults, a press at 1.0s first repeats at 1.46s, then every 0.06s (1.52s,
        // 1.58s), on unscaled time so it keeps working while timeScale is 0.
        if (firstInputTime + inputDownInterval + inputPressInterval <= Time.unscaledTime)
        {
            firstInputTime += inputPressInterval;
            return true;
        }
        return false;
    }
}
