/*
 * A grid variant of Menu, where columns gives the item count of each row and children are laid out
 * row by row. The horizontal and vertical axes are read separately and move the cursor once per
 * press, wrapping within a row or across rows. The cursor is then converted back to a flat child
 * index for Select.
 */
using UnityEngine;

public class MatrixMenu : Menu
{
    [SerializeField]
    private int[] columns;
    private int currentX;
    private int currentY;
    private float inputX;
    private float inputY;
    private bool flgX;
    private bool flgY;

    protected override void Awake()
    {
        base.Awake();
        int sum = 0;
        // Converts the flat index first to a row and column; columns [3,2] with first 4 ends at
        // row 1, column 2 - 5 + 4 = 1.
        for (currentY = 0; currentY < columns.Length; currentY++)
        {
            sum += columns[currentY];
            if (first < sum)
            {
                currentX = columns[currentY] - sum + first;
                break;
            }
        }
        inputX = inputY = 0.0f;
        // Both flags start true, so an axis already held at start moves nothing until it is
        // released.
        flgX = flgY = true;
    }

    private void Update()
    {
        InputOneAxis(ref inputX, ref flgX);
        InputOneAxis(ref inputY, ref flgY, true);
    }

    private void InputOneAxis(ref float input, ref bool flag, bool isVertical = false)
    {
        input = Input.GetAxisRaw(isVertical ? "Vertical" : "Horizontal");
        if (!Mathf.Approximately(input, 0.0f))
        {
            if (flag) return;
            Move(isVertical);
            flag = true;
        }
        else flag = false;
    }

    private void Move(bool isVertical)
    {
        if ((isVertical && columns.Length == 1) || (!isVertical && columns[currentY] == 1)) return;
        SoundManager.instance.Play("System", "Select");
        GetMenuItemScript(current).enabled = false;
        if (isVertical)
        {
            // Positive input adds Length - 1, stepping to the previous row with wrap, and the
            // column is then clamped to the new row's last item.
            currentY = (currentY + (inputY > 0.0f ? columns.Length - 1 : 1)) % columns.Length;
            // currentXが変わる可能性がある場合
            if (columns[currentY] <= currentX)
                currentX = columns[currentY] - 1;
        }
        else
            currentX = (currentX + (inputX < 0.0f ? columns[currentY] - 1 : 1)) % columns[currentY];
        int index = 0;
        for (int i = 0; i < currentY; i++)
            index += columns[i];
        index += currentX;
        current = index;
        Select(index);
    }

    public override void SetEnable(bool isEnabled)
    {
        base.SetEnable(isEnabled);
        flgX = flgY = true;
    }
}
