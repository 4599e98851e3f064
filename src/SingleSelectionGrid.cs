using UnityEngine;

/// <summary>
/// Keeps at most one button pressed; a negative selectedID means nothing is selected.
/// </summary>
public class SingleSelectionGrid : SelectionButtonGrid
{
	public AudioClip m_clickSound;
	public AudioClip m_hoverSound;
	
	public delegate void onSelectionChange(SingleSelectionGrid grid, int newSelection, int previousSelection);

	[HideInInspector, SerializeField]
	private bool allowZeroSelections = false;
	public bool AllowZeroSelection
	{
		get { return allowZeroSelections; }
		set
		{
			// Forbidding empty selection while nothing is selected picks the first button, so the
			// grid is not left empty under the new rule.
			if (!value && selectedID < 0 && ButtonCount > 0)
				SelectedID = 0;

			allowZeroSelections = value;
		}
	}

	[SerializeField, HideInInspector]
	private int selectedID = -1;
	public override int ButtonCount
	{
		get { return base.ButtonCount; }
		set
		{
			base.ButtonCount = value;
			// If the grid shrinks past the selection, the selection is cleared, or moved to the
			// last button when empty selection is forbidden. For example, 5 to 3 buttons with
			// selection 4 selects 2.
			if (selectedID >= value)
				SelectedID = allowZeroSelections ? -1 : value - 1;
			else if (value > 0 && selectedID < 0 && !allowZeroSelections)
				SelectedID = 0;
		}
	}

	public onSelectionChange selectionListener;

	public override void Awake()
	{
		if (m_buttons != null)
		{
			// The serialized selection is pushed onto the buttons before base.Awake. Buttons
			// cannot toggle themselves, so the grid alone decides the pressed state.
			int indOfselect = buttonIDToPos(selectedID);
			for (int i = 0; i < m_buttons.Length; i++)
				if (m_buttons[i] != null)
				{
					m_buttons[i].IsPressed = i == indOfselect;
					m_buttons[i].canBeToggled = false;
				}
		}

		base.Awake();
	}

	public virtual int SelectedID
	{
		get
		{
			return selectedID;
		}
		set
		{
			// IDs at or above ButtonCount throw. A negative ID is ignored while buttons exist and
			// empty selection is forbidden.
			if (value >= ButtonCount)
				throw new System.ArgumentException();
			else if(value < 0 && ButtonCount != 0 && !allowZeroSelections)//if zero selections aren't allowed and ButtonCount is larger than 0 then do nothing
			{ }
			else if (selectedID != value)
			{
				// The listener fires only on a real change, and any negative value is stored as
				// -1.
				if (selectedID >= 0 || value >= 0)//if both values are negative then don't change anything
				{
					int prevSelectionInd = buttonIDToPos(selectedID);
					if(prevSelectionInd >= 0 && prevSelectionInd < m_buttons.Length)
					{
						SelectionButton prev = m_buttons[prevSelectionInd];//returns null if the ID was negative
						if(prev != null)
							prev.IsPressed = false;
					}

					int prevSelectedID = selectedID;
					if(value < 0)
					{
						selectedID = -1;
						if (selectionListener != null)
							selectionListener(this, -1, prevSelectedID);
					}
					else
					{
						// selectedID must be assigned before getOrAddButton, which presses a
						// button only if its ID equals selectedID.
						selectedID = value;
						getOrAddButton(value);
						if (selectionListener != null)
							selectionListener(this, value, prevSelectedID);
					}
				}
			}
		}
	}

	public override void onButtonClick(Button button)
	{
		if (button == null)
			return;
		else if (button.id < 0 || button.id >= m_buttons.Length)//it shouldn't happen.
		{
			return;
		}

		int id = buttonPosToID(button.id);
		// Clicking the selected button asks for -1; the setter drops that request when empty
		// selection is forbidden.
		SelectedID = selectedID == id ? -1 : id;//if the selected button is pressed, it should become unselected
	}

	public bool hasASelection()
	{
		return selectedID >= 0;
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

		if(button != null)
		{
			// Every fetch re-syncs the pressed state. Only new buttons get the listener and
			// sounds.
			button.IsPressed = buttonID == selectedID;
			button.canBeToggled = false;
			if(buttonWasCreated)
			{
				button.addListener(this.gameObject);
				button.clickSound = m_clickSound;
				button.m_hoverSound = m_hoverSound;
			}
		}

		return buttonWasCreated;
	}
}
