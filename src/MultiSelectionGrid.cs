/*
 * Lets any number of buttons be pressed at once, keeping each button's state in a serialized bool
 * array indexed like the buttons. Resizing the grid resizes that array. Explicit setters and user
 * clicks both write to the array and then notify the optional listener with the index and its new
 * state. Buttons fetched through getOrAddButton take their pressed state from the array.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class MultiSelectionGrid : SelectionButtonGrid
{
    public delegate void onSelectionChange(MultiSelectionGrid grid, int newSelection, bool a_active);

    public onSelectionChange selectionListener;

    [HideInInspector, SerializeField]
    bool[] selections;

    public override int ButtonCount
    {
        get
        {
            return base.ButtonCount;
        }

        set
        {
            // Array.Resize keeps existing entries and fills new slots with false, so buttons added
            // by growing the grid start unselected.
            System.Array.Resize(ref selections, value);

            base.ButtonCount = value;
        }
    }

    public ReadOnlyArray<bool> getSelections()
    {
        return ReadOnlyArray<bool>.instantiateOrNull(selections);
    }

    public bool getSelection(int index)
    {
        return selections[index];
    }

    public void setAllSelections(bool selected)
    {
        for (int index = 0; index < selections.Length; ++index)
        {
            setSelection(index, selected);
        }
    }

    public void setSelection(int index, bool selected)
    {
        // The array is written before getOrAddButton because the override below copies
        // selections[buttonID] into IsPressed.
        selections[index] = selected;

        getOrAddButton(index);
        if (selectionListener != null)
            selectionListener(this, index, selected);
    }

    public override void onButtonClick(Button button)
    {
        var selButton = button as SelectionButton;

        if (selButton != null && selButton.id >= 0 && selButton.id < m_buttons.Length)
        {
            // Buttons that cannot toggle themselves are flipped here, so IsPressed holds the new
            // state in both cases.
            if (!selButton.canBeToggled)
            {
                selButton.IsPressed = !selButton.IsPressed;
            }

            selections[buttonPosToID(selButton.id)] = selButton.IsPressed;
            if (selectionListener != null)
                selectionListener(this, buttonPosToID(selButton.id), selButton.IsPressed);
        }
    }

    public bool hasASelection()
    {
        return selections.Any(x => x);
    }

    public List<int> selectedIndices()
    {
        var res = new List<int>();
        for (int index = 0; index < selections.Length; ++index)
        {
            if (selections[index]) res.Add(index);
        }
        return res;
    }

    protected override bool getOrAddButton(int buttonID, out SelectionButton button)
    {
        bool res = base.getOrAddButton(buttonID, out button);

        if (button != null)
        {
            button.IsPressed = selections[buttonID];
            // The grid registers itself as a listener only when the base call returns true.
            if (res)
            {
                button.addListener(this.gameObject);
            }
        }

        return res;
    }
}
