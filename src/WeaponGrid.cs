using System;
using System.Linq;
using UnityEngine;

public class WeaponGrid : SelectionButtonGrid
{
	public AudioClip m_clickSound;
	public AudioClip m_hoverSound;
	private const bool CAN_UNSELECT = true;

	/// <summary>
	/// Two independent slots: 0 comes from primary fire or the left mouse button, 1 from secondary
	/// fire or the right mouse button. Each holds a button ID or -1.
	/// </summary>
	private int[] selections = { -1, -1 };

	public void onButtonHover(Button button)
	{
		if (button == null)
			throw new ArgumentNullException();
		else if (button.id >= 0 && button.id < m_buttons.Length)
		{
			//if the id is incorrect, try to find it.
			if (m_buttons[button.id] != button)
			{
				for (int i = 0; i < m_buttons.Length; i++)
					if (m_buttons[i] == button)
					{
						Debug.Log("A button with incorrect id was hovered, changed id to " + i);
						button.id = i;
						break;
					}
			}

			if (m_buttons[button.id] == button)
			{
				// The else-if chain means one hover event toggles at most one slot.
				if (Input.GetKeyDown(Options.PrimaryFire) || Input.GetKeyDown(Options.AltPrimaryFire))
					toggleSelection(buttonPosToID(button.id), 0);
				else if (Input.GetKeyDown(Options.SecondaryFire) || Input.GetKeyDown(Options.AltSecondaryFire))
					toggleSelection(buttonPosToID(button.id), 1);
				else if (Input.GetKeyDown(KeyCode.Mouse0))
					toggleSelection(buttonPosToID(button.id), 0);
				else if (Input.GetKeyDown(KeyCode.Mouse1))
					toggleSelection(buttonPosToID(button.id), 1);

				return;
			}
		}

		//if we come here then the button wasn't found in this grid. So we better remove it from it's listening array if we can find it.
		if (button.buttonListeners != null && button.buttonListeners.setAllToDefault(gameObject) > 0)
			Debug.Log("A button fired a hovering event in a grid it's not contained in. The grid was removed from the button's listener array");
		else
			Debug.Log("A button fired a hovering event in a grid it's not contained in. The grid was not in the button's listener array");
	}

	/// <summary>
	/// selectionID indexes selections directly, so only 0 and 1 are valid. A button ID is kept in
	/// at most one slot.
	/// </summary>
	public void toggleSelection(int buttonID, int selectionID)
	{
		if (selections[selectionID] >= 0)
		{
			if (selections[selectionID] == buttonID)//if the button has been pressed more than twice in a row (only twice is possible)
			{
				SelectionButton deselect;
				getOrAddButton(buttonID, out deselect);//the button at the given ID is always unselected unless the selectionID is invalid
				if (deselect != null)//but a dummy button isn't selected
				{
					deselect.IsPressed = false;
					selections[selectionID] = -1;
				}

				return;//the selection at the given selectionID has been removed
			}
			else
			{
				// A button already held by another slot is swapped over rather than pressed again.
				for (int i = 0; i < selections.Length; i++)// see if there's a selection in this grid with the given ID
					if (selections[i] == buttonID)
					{
						selections.swap(selectionID, i);
						return;
					}

				SelectionButton deselect;
				getOrAddButton(selections[selectionID], out deselect);
				if (deselect != null)//a dummy button isn't selected
					deselect.IsPressed = false;
			}
		}

		// A negative buttonID only clears the slot, after the old button was released above.
		if (buttonID >= 0)//if the button ID is negative, then we just deselect the selection at the given ID
		{
			// Reached when this slot was empty, so a button taken from the other slot empties that
			// slot.
			for (int i = 0; i < selections.Length; i++)
				if (i != selectionID && selections[i] == buttonID)//we've just assigned a new selection, so the previous selection clicked is now invalid
					selections[i] = -1;

			SelectionButton select;
			getOrAddButton(buttonID, out select);
			if (select != null)//when a dummy button is created it isn't selected
				select.IsPressed = true;
		}

		selections[selectionID] = buttonID;
	}

	/// <summary>
	/// returns the array containing the ID of the selections
	/// </summary>
	public int[] getSelections()
	{
		// The live array is returned; writing to it changes the grid's slots.
		return selections;
	}

	public int getSelection(int selectionID)
	{
		return selections[selectionID];
	}

	public int getNumberOfSelections()
	{
		return selections.Count(x => x >= 0);
	}

	/// <summary>
	/// Checks whether a button has been created yet or not. It's up to the caller to check whether the id is a valid (a non-null button doesn't mean that the id is valid).<para/>
	/// The only way a button can have an incorrect id is when a program tries to access the button at an id that was higher than the number of buttons, then a dummy button is created at that id. Or, when someone changes the id's of the buttons deliberately.
	/// </summary>
	/// <param name="buttonID"></param>
	/// <returns>True if the button was created, false if it already existed.</returns>
	protected override bool getOrAddButton(int buttonID, out SelectionButton button)
	{
		bool buttonWasCreated = base.getOrAddButton(buttonID, out button);

		if (button != null)
		{
			// The pressed state comes from the slots, so a button in either slot shows as pressed.
			button.IsPressed = selections.Contains(buttonID);
			button.clickSound = m_clickSound;
			button.m_hoverSound = m_hoverSound;
			if (buttonWasCreated)
				button.addListener(this.gameObject);
		}

		return buttonWasCreated;
	}
}
