/*
 * A single-axis menu over its child objects. Each press along axisName moves the cursor with
 * wraparound and enables only the current child's MenuItemScript. It also points that item at the
 * description text and moves the selector to the child's rect.
 */
using UnityEngine;
using Mine.Localization;

public class Menu : MonoBehaviour
{
    [SerializeField]
    private Selector selector;
    [SerializeField]
    private DescriptionText description;
    [SerializeField]
    private string axisName;
    [SerializeField]
    protected int first;
    protected int current;
    private float input;
    private bool flg = true;

    protected virtual void Awake()
    {
        current = first;
        Select(current);
    }

    private void OnEnable() {}

    private void Start() {}

    private void Update() => InputAxis();

    protected virtual void InputAxis()
    {
        input = Input.GetAxisRaw(axisName);
        if (!Mathf.Approximately(input, 0.0f))
        {
            // Works as an edge trigger: a held axis moves once, and flg clears only when the axis
            // returns to zero.
            if (flg) return;
            Move();
            flg = true;
        }
        else flg = false;
    }

    protected MenuItemScript GetMenuItemScript(int idx) => transform.GetChild(idx).GetComponent<MenuItemScript>();

    private void Move()
    {
        SoundManager.instance.Play("System", "Select");
        GetMenuItemScript(current).enabled = false;
        // Positive input adds childCount - 1, which steps back; with 4 children, 0 goes to 3.
        current = (current + (input > 0.0f ? transform.childCount - 1 : 1)) % transform.childCount;
        Select(current);
    }

    /// <summary>
    /// カーソルとサイズ設定と再生開始
    /// </summary>
    protected void Select(int idx)
    {
        // Enables the item at current rather than idx, so callers set current first.
        MenuItemScript script = GetMenuItemScript(current);
        script.enabled = true;
        script.SetDescriptionKey(description);
        RectTransform rectTransform = transform.GetChild(idx).GetComponent<RectTransform>();
        selector.Set(rectTransform.position, rectTransform.sizeDelta * rectTransform.localScale);
    }

    public virtual void SetEnable(bool isEnabled)
    {
        this.enabled = isEnabled;
        // Blocks a move from an axis that is already held when the menu is re-enabled.
        flg = true;
        GetMenuItemScript(current).enabled = isEnabled;
    }
}
