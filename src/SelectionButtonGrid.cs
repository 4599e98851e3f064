/*
 * Lays out a scrolling grid of SelectionButton objects inside a local rectangle. Per-button data
 * lives in buttonProps, indexed by button ID, while the button objects sit in m_buttons, indexed
 * by visible slot position. Slot position and ID differ by scrollTop whole rows, and buttonPosToID
 * and buttonIDToPos convert between them. Layout, scroll and spacing changes go through
 * updateButtonObjectCount, which resizes the slots, refills each slot from its props via
 * getOrAddButton, repositions the slots and refreshes the attached ScrollBar. ButtonProp is a
 * struct, so every setter copies it out of the list, edits it and writes it back.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Props of a button that change the way it is displayed.
/// </summary>
[Serializable]
public struct ButtonProp {
	public Texture[] textures;
	/// <summary>
	/// An array of bool values indicating whether the corresponding text element of the actual texts array refer to an expression
	/// in the loaded translation.
	/// </summary>
	public bool[] isExpression;
	public float[] floatShaderParams;
	[SerializeField]
	private string[] texts;

	public void setTexts(string[] a_texts) {
		this.texts = a_texts;
	}
	
	public void setTexts(Pair<string, bool>[] a_texts) {
		texts = CollHelper.convert(a_texts, x => x.first);
		isExpression = CollHelper.convert(a_texts, x => x.second);
	}
	
	/// <summary>
	/// Gives every text the same expression flag, e.g. three texts with true give the flags {true,
	/// true, true}.
	/// </summary>
	public void setTexts(string[] a_texts, bool allExpression) {
		this.texts = a_texts;
		isExpression = CollHelper.createArray(a_texts.Length, allExpression);
	}
	
	/// <summary>
	/// Grows the array to index+1 when needed, leaving any skipped entries null; the flags are not
	/// touched, so a new text counts as plain unless a flag already exists at that index.
	/// </summary>
	public void setText(int index, string text) {
		if (texts == null || texts.Length <= index) {
			Array.Resize(ref texts, index+1);
		}
		texts[index] = text;
	}
	
	/// <summary>
	/// Texts and flags are grown independently, so both arrays end up with at least index+1
	/// entries.
	/// </summary>
	public void setText(int index, string text, bool expression) {
		if (texts == null || texts.Length <= index) {
			Array.Resize(ref texts, index+1);
		}
		texts[index] = text;
		if (isExpression == null || isExpression.Length <= index) {
			Array.Resize(ref isExpression, index+1);
		}
		isExpression[index] = expression;
	}
	
	/// <summary>
	/// Returns the stored key or literal without translation; an index past the end gives null and
	/// a negative one throws.
	/// </summary>
	public string getRawText(int index) {
		if (index < 0) {
			throw new ArgumentOutOfRangeException();
		}
		else if (index < texts.Length) {
			return texts[index];
		}
		else {
			return null;
		}
	}
	
	public string[] getAllRawTexts() {
		return texts;
	}
	
	/// <summary>
	/// Translates through LanguageManager only when a flag exists at this index, is true and a
	/// LanguageManager instance is present; otherwise the raw text is returned. A null texts array
	/// or an index past the end gives null.
	/// </summary>
	public string getText(int index) {
		if (index < 0) {
			throw new ArgumentOutOfRangeException();
		}
		else if (texts != null && index < texts.Length) {
			return (isExpression != null && index < isExpression.Length && isExpression[index] && LanguageManager.Instance != null) ?
				LanguageManager.Instance.getExpression(texts[index]) : texts[index];
		}
		else {
			return null;
		}
	}
	
	/// <summary>
	/// Without flags the stored array itself is returned, not a copy; otherwise a new array is
	/// built, and texts beyond the end of the flag array stay untranslated.
	/// </summary>
	public string[] getAllTexts() {
		if (texts == null) {
			return null;
		}
		else if (isExpression == null) {
			return texts;
		}
		else {
			string[] allTexts = new string[texts.Length];
			for (int i = 0; i < texts.Length; ++i) {
				allTexts[i] = (i < isExpression.Length && isExpression[i] && LanguageManager.Instance != null) ?
					LanguageManager.Instance.getExpression(texts[i]) : texts[i];
			}
			return allTexts;
		}
	}

	/// <summary>
	/// Pairs each text with its effective flag, treating missing flags as false; a null texts array
	/// gives an empty array rather than null.
	/// </summary>
	public Pair<string, bool>[] getAllTextData() {
		if (this.texts == null) {
			return new Pair<string, bool>[0];
		}
		Pair<string, bool>[] allTextData = new Pair<string, bool>[texts.Length];
		for (int i = 0; i < texts.Length; ++i) {
			allTextData[i] = new Pair<string, bool>(texts[i], isExpression != null && i < isExpression.Length && isExpression[i]);
		}
		return allTextData;
	}

	/// <summary>
	/// Unlike getAllTextData, this reads texts[index] without guards, so the index must lie within
	/// the texts array.
	/// </summary>
	public Pair<string, bool> getTextData(int index) {
		return new Pair<string, bool>(texts[index], isExpression != null && index < isExpression.Length && isExpression[index]);
	}
}

/// <summary>
/// Slots are filled row by row from the top-left corner of buttonArea; a slot whose ID lies past
/// the last entry in buttonProps has its button destroyed.
/// </summary>
public class SelectionButtonGrid : MonoBehaviour {
	public GameObject emptyIndication;
	public Vector3 localEuler;
	[SerializeField][HideInInspector]
	protected SelectionButton buttonPrefab;

	[SerializeField][HideInInspector]
	protected SelectionButton[] m_buttons;
	[SerializeField][HideInInspector]
	private float buttonSeparation;
	[SerializeField][HideInInspector]
	private float rowSeparation;
	[SerializeField][HideInInspector]
	private Rect buttonArea;
	/// <summary>
	/// Index of the first visible row; the visible IDs start at scrollTop times the row length.
	/// </summary>
	[SerializeField][HideInInspector]
	private int scrollTop;
	[SerializeField][HideInInspector]
	private List<ButtonProp> buttonProps;
	/// <summary>
	/// Template copied into buttonProps for each button added through ButtonCount, and used by
	/// getOrAddButton where an ID has no props of its own.
	/// </summary>
	[SerializeField][HideInInspector]
	private ButtonProp defaultProp;
	[SerializeField][HideInInspector]
	private ScrollBar scroller;
	/// <summary>
	/// Not serialized, so it is false after loading, and Awake subscribes again to a serialized
	/// scroller.
	/// </summary>
	private bool scrollListenerAdded;

	public SelectionButton ButtonPrefab {
		get {
			return this.buttonPrefab;
		}
		set {
			// Existing buttons are destroyed first, so that updateButtonContents recreates every
			// visible slot from the new prefab.
			if (buttonPrefab != value) {
				if (m_buttons != null) {
					for (int i = 0; i < m_buttons.Length; ++i) {
						if (m_buttons[i] != null) {
							GameObject.DestroyImmediate(m_buttons[i].gameObject);
							m_buttons[i] = null;
						}
					}
				}
				this.buttonPrefab = value;
				updateButtonContents();
				updateButtonTransforms();
			}
		}
	}

	public float ButtonSeparation {
		get {
			return this.buttonSeparation;
		}
		set {
			if (this.buttonSeparation != value) {
				this.buttonSeparation = value;
				// The spacing decides how many slots fit, so the slot array is rebuilt.
				updateButtonObjectCount();
			}
		}
	}

	public float RowSeparation {
		get {
			return rowSeparation;
		}
		set {
			if (this.rowSeparation != value) {
				this.rowSeparation = value;
				updateButtonObjectCount();
			}
		}
	}

	public Rect ButtonArea {
		get {
			return buttonArea;
		}
		set {
			if (!buttonArea.Equals(value)) {
				buttonArea = value;
				updateButtonObjectCount();
			}
		}
	}

	public virtual int ButtonCount {
		get {
			return this.buttonProps == null ? 0 : this.buttonProps.Count;
		}
		set {
			if (this.buttonProps == null) {
				this.buttonProps = new List<ButtonProp>();
			}
			// When shrinking, if the visible window reaches past the new count, the grid scrolls
			// up. E.g. with 4 per row, 12 slots and a new count of 18, ScrollTop becomes
			// ceil((18-12)/4) = 2 (then clamped), and the slots from buttonIDToPos(18) = 10 onward
			// lose their buttons.
			if (this.buttonProps.Count > value) {
				this.buttonProps.RemoveRange(value, this.buttonProps.Count-value);
				if (this.scrollTop * calculateRowLength() + m_buttons.Length > value) {
					ScrollTop = Mathf.CeilToInt((value - m_buttons.Length) / (float)calculateRowLength());
					for (int i = buttonIDToPos(value); i < this.m_buttons.Length; ++i) {
						if (this.m_buttons[i] != null) {
							GameObject.DestroyImmediate(this.m_buttons[i].gameObject);
						}
					}
				}
			}
			else if (this.buttonProps.Count < value) {
				// New entries are copies of defaultProp; getOrAddButton builds a button only when
				// the new ID falls in a visible slot.
				while (this.buttonProps.Count < value) {
					int index = this.buttonProps.Count;
					this.buttonProps.Add(this.defaultProp);
					getOrAddButton(index);
				}
			}
			if (emptyIndication != null) {
				emptyIndication.SetActive(value == 0);
			}
			updateScrollerProperties(scroller);
		}
	}

	public ScrollBar Scroller {
		get {
			return scroller;
		}
		set {
			// The old scroller's listener is removed only if this grid had subscribed to it; a
			// non-null value is then subscribed and sized.
			if (scroller != value) {
				if (scroller != null && scrollListenerAdded) {
					scroller.scrollListener -= onScroll;
				}
				scroller = value;
			}
			if (value == null) {
				scrollListenerAdded = false;
			}
			else {
				value.scrollListener += onScroll;
				updateScrollerProperties(scroller);
				scrollListenerAdded = true;
			}
		}
	}

	public int ScrollTop {
		get {
			return this.scrollTop;
		}
		set {
			// Ignored while either separation is zero or less. The value is clamped to between 0
			// and the row count minus floor(height/rowSeparation); e.g. 20 buttons at 4 per row (5
			// rows) with floor(height/rowSeparation) = 2 allow 0 to 3.
			if (this.buttonSeparation > 0 && this.rowSeparation > 0) {
				int maxScrollPos = Mathf.FloorToInt(buttonArea.height / rowSeparation);
				int maxScrollTop = Mathf.CeilToInt(this.buttonProps.Count / (1 + Mathf.Floor(buttonArea.width / buttonSeparation)));
				value = Mathf.Clamp(value, 0, Mathf.Max(0, maxScrollTop-maxScrollPos));
				if (scrollTop != value) {
					scrollTop = value;
					updateButtonObjectCount();
				}
			}
		}
	}
	
	// Use this for initialization
	public virtual void Awake () {
		// Reattaches a serialized scroller, because the subscription itself is not saved with the
		// object.
		if (this.scroller != null && !scrollListenerAdded) {
			scroller.scrollListener += onScroll;
			scrollListenerAdded = true;
		}
		updateButtonContents();
	}

	public List<ButtonProp> getButtonProps() {
		return buttonProps;
	}

	public ButtonProp getButtonProp(int id) {
		return buttonProps[id];
	}
	
	/// <summary>
	/// Does nothing here; it is virtual so derived grids can handle clicks.
	/// </summary>
	public virtual void onButtonClick(Button button) {}

	/// <summary>
	/// Draws buttonArea in the grid's local space, the same space in which button positions are
	/// computed.
	/// </summary>
	public void OnDrawGizmosSelected() {
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(this.buttonArea.center, this.buttonArea.size);
	}

	/// <summary>
	/// This grid tracks no selection and returns an empty array; derived grids can override it.
	/// </summary>
	public virtual bool[] getSelectionsFromAll() {
		return new bool[0];
	}

	/// <summary>
	/// Texture set i goes to the props of button ID i; more sets than visible slots throws before
	/// anything changes.
	/// </summary>
	public void setButtonsTextures(params Texture[][] textures) {
		if (textures == null) {
			throw new ArgumentNullException();
		}
		else if (textures.Length > (m_buttons == null ? 0 : m_buttons.Length)) {
			throw new InvalidOperationException();
		}
		for (int i = 0; i < textures.Length; ++i) {
			ButtonProp prop = this.buttonProps[i];
			prop.textures = textures[i];
			this.buttonProps[i] = prop;
		}
		updateButtonContents();
	}

	/// <summary>
	/// Replaces only the first texture of each button, creating a one-element array where the
	/// button had none; the other textures stay.
	/// </summary>
	public void setButtonsTexture(params Texture[] textures) {
		if (textures == null) {
			throw new ArgumentNullException();
		}
		else if (textures.Length > (m_buttons == null ? 0 : m_buttons.Length)) {
			throw new InvalidOperationException();
		}
		for (int i = 0; i < textures.Length; ++i) {
			ButtonProp prop = this.buttonProps[i];
			if (prop.textures == null || prop.textures.Length == 0) {
				prop.textures = new Texture[]{textures[i]};
			}
			else {
				prop.textures[0] = textures[i];
			}
			this.buttonProps[i] = prop;
		}
		updateButtonContents();
	}

	public void setButtonTextures(int index, params Texture[] textures) {
		ButtonProp prop = this.buttonProps[index];
		prop.textures = textures;
		this.buttonProps[index] = prop;
		SelectionButton button;
		// A newly created button already took its textures from the props, so only a button that
		// already existed in a visible slot is updated here.
		if (!getOrAddButton(index, out button) || button == null) {
			if (button != null && textures != null) {
				button.setContentTextures(textures);
			}
		}
	}

	public Texture[] getButtonTextures(int index) {
		return this.buttonProps[index].textures;
	}

	/// <summary>
	/// Replaces the texts but keeps the expression flags, so earlier flags still apply by index; as
	/// with textures, only a pre-existing visible button is updated directly.
	/// </summary>
	public void setButtonTexts(int index, string[] texts) {
		ButtonProp prop = this.buttonProps[index];
		prop.setTexts(texts);
		this.buttonProps[index] = prop;
		SelectionButton button;
		if (!getOrAddButton(index, out button) && button != null) {
			button.setContentTexts(texts);
		}
	}

	public Pair<string, bool>[] getTextData(int index) {
		return buttonProps[index].getAllTextData();
	}

	/// <summary>
	/// Refreshes the slot through updateButtonContents instead of setting texts on the button
	/// directly, so translated expressions are resolved.
	/// </summary>
	public void setTextData(int index, Pair<string, bool>[] textData) {
		ButtonProp prop = buttonProps[index];
		prop.setTexts(textData);
		buttonProps[index] = prop;
		updateButtonContents(buttonIDToPos(index));
	}
	
	public void setButtonsTexts(string[][] texts) {
		if (texts == null) {
			throw new ArgumentNullException("texts");
		}
		for (int i = 0; i < texts.Length; ++i) {
			this.setButtonTexts(i, texts[i]);
		}
	}

	public void setButtonsText(params string[] texts) {
		if (texts == null) {
			throw new ArgumentNullException("texts");
		}
		for (int i = 0; i < texts.Length; ++i) {
			setButtonText(i, texts[i]);
		}
	}

	/// <summary>
	/// Writes text 0 only; any further texts of the button stay as they were.
	/// </summary>
	public void setButtonText(int index, string text) {
		ButtonProp prop = this.buttonProps[index];
		prop.setText(0, text);
		this.buttonProps[index] = prop;
		SelectionButton button;
		if (!getOrAddButton(index, out button) && button != null) {
			button.ContentText = text;
		}
	}

	/// <summary>
	/// Missing props or an out-of-range index give an empty string instead of throwing, unlike the
	/// other getters.
	/// </summary>
	public string getButtonText(int index) {
		if (buttonProps == null || index >= buttonProps.Count || index < 0) {
			return string.Empty;
		}
		return buttonProps[index].getText(0);
	}

    /// <summary>
    /// Only the stored flag changes; visible buttons show the new translation state after the next
    /// updateButtonContents, e.g. on a language change or a scroll.
    /// </summary>
    public void setIsExpression(int buttonID, int textID, bool isExpression) {
        ButtonProp prop = buttonProps[buttonID];
        if (prop.isExpression == null || prop.isExpression.Length <= textID) {
            Array.Resize(ref prop.isExpression, textID + 1);
        }
        prop.isExpression[textID] = isExpression;
        buttonProps[buttonID] = prop;
    }

	public void setShaderParameters(float[][] floatParams) {
		if (floatParams == null) {
			throw new ArgumentNullException();
		}
		for (int i = 0; i < floatParams.Length; ++i) {
			this.setShaderParameter(i, floatParams[i]);
		}
	}

	/// <summary>
	/// Values are stored and pushed to an existing visible button; updateButtonContents does not
	/// reapply them, so other buttons receive them only when getOrAddButton creates them.
	/// </summary>
	public void setShaderParameter(int index, float[] floatParams) {
		ButtonProp prop = this.buttonProps[index];
		prop.floatShaderParams = floatParams;
		this.buttonProps[index] = prop;
		SelectionButton button;
		if (!getOrAddButton(index, out button) && button != null) {
			button.setContentShaderParameters(floatParams);
		}
	}

	/// <summary>
	/// Events from any other scroll bar are ignored; the scroll value is rounded to a whole row and
	/// then clamped by ScrollTop.
	/// </summary>
	public void onScroll(ScrollBar scrollBar, float previousScroll, float newScroll) {
		if (scrollBar == null) {
			throw new ArgumentNullException();
		}
		else if (scroller == scrollBar) {
			ScrollTop = Mathf.RoundToInt(newScroll);
		}
	}
	
	/// <summary>
	/// Destroys every button but keeps the slot count, then refills each slot from the current
	/// prefab.
	/// </summary>
	public void reloadFromPrefab() {
		if (m_buttons != null) {
			Debug.Log("Reloading " + m_buttons.Count<SelectionButton>());
			foreach (var button in m_buttons) {
				if (button != null) {
					GameObject.DestroyImmediate(button.gameObject);
				}
			}
		}
		m_buttons = new SelectionButton[m_buttons == null ? 0 : m_buttons.Length];
		updateButtonContents();
	}

	public void updateButtonTransforms() {
		int rowLength = this.calculateRowLength();
		for (int i = 0; i < m_buttons.Length; ++i) {
			this.updateButtonTransform(i, rowLength);
		}
	}
	
	public void updateButtonTransform(int buttonPos) {
		this.updateButtonTransform(buttonPos, this.calculateRowLength());
	}
	
	/// <summary>
	/// Slots run left to right, then downwards from the top-left of buttonArea. With 4 per row,
	/// slot 5 is column 1, row 1, at (xMin + buttonSeparation, yMax - rowSeparation). A button
	/// parented elsewhere is only moved to the matching world point, and its rotation is not set.
	/// </summary>
	public void updateButtonTransform(int buttonPos, int rowLength) {
		if (m_buttons[buttonPos] != null) {
			Transform transform = m_buttons[buttonPos].transform;
			var localPos = new Vector2(
				this.buttonArea.xMin + (buttonPos % rowLength) * this.buttonSeparation,
				this.buttonArea.yMax - Mathf.Floor(buttonPos / rowLength)*this.rowSeparation);
			if (transform.parent == this.transform) {
				transform.localPosition = localPos;
				transform.localEulerAngles = this.localEuler;
			}
			else {
				transform.position = this.transform.TransformPoint(localPos);
			}
		}
	}

	/// <summary>
	/// With positive spacing both edges of the area count: a width of 3 and a separation of 1 give
	/// 4 per row. Zero spacing puts every button in one row.
	/// </summary>
	protected int calculateRowLength() {
		if (buttonSeparation == 0) {
			return this.buttonProps == null ? 0 : this.buttonProps.Count;
		}
		return 1 + Mathf.FloorToInt(buttonArea.width / buttonSeparation);
	}

	/// <summary>
	/// Rows are counted the same way: a width of 3, a height of 2 and both separations 1 give 4*3 =
	/// 12 slots.
	/// </summary>
	protected int calculateMaxButtonsInArea() {
		if (buttonSeparation == 0) {
			return this.buttonProps == null ? 0 : this.buttonProps.Count;
		}
		var rowLength = 1+Mathf.FloorToInt(buttonArea.width / buttonSeparation);
		return rowLength*(1+Mathf.FloorToInt(buttonArea.height / rowSeparation));
	}

	/// <summary>
	/// Retrieves the button for the current position in the grid, or creates a new button if it doesn't exist and can be
	/// created by using buttonPrefab.
	/// </summary>
	/// <param name='buttonID'>
	/// The index of the button, i.e. of the button properties, in the "buttonProps" list.
	/// </param>
	/// <param name='button'>
	/// The button. The existing button or null if the method returns false, or if the method returns true, the newly created button.
	/// </param>
	/// <returns>
	/// Returns true, if a new button was created, otherwise false.
	/// </returns>
	protected virtual bool getOrAddButton(int buttonID, out SelectionButton button) {
		// A position outside the visible window yields null and false without creating anything.
		int buttonPos = this.buttonIDToPos(buttonID);
		if (buttonPos >= 0 && buttonPos < m_buttons.Length) {
			button = this.m_buttons[buttonPos];
			// A new button takes textures, texts and shader parameters from its props, falling
			// back to defaultProp where the props have none.
			if (button == null && buttonPrefab != null) {
				m_buttons[buttonPos] = button = (SelectionButton)GameObject.Instantiate(buttonPrefab);
				if (buttonID < buttonProps.Count && buttonProps[buttonID].textures != null) {
					button.setContentTextures(buttonProps[buttonID].textures);
				}
				else if (defaultProp.textures != null) {
					button.setContentTextures(defaultProp.textures);
				}
				if (buttonID < buttonProps.Count) {
					button.setContentTexts(buttonProps[buttonID].getAllTexts());
				}
				else {
					button.setContentTexts(defaultProp.getAllTexts());
				}

				if (buttonID < buttonProps.Count && buttonProps[buttonID].floatShaderParams != null) {
					button.setContentShaderParameters(buttonProps[buttonID].floatShaderParams);
				}
				else if (!defaultProp.floatShaderParams.isNullOrEmpty()) {
					button.setContentShaderParameters(defaultProp.floatShaderParams);
				}
				// id holds the slot position, not the buttonProps index; buttonPosToID converts it
				// back for the current scroll.
				button.id = buttonPos;
				button.transform.parent = this.transform;
				updateButtonTransform(buttonPos);
				return true;
			}
		}
		else {
			button = null;
		}
		return false;
	}

	/// <summary>
	/// Retrieves the button for the current position in the grid, or creates a new button if it doesn't exist and can be
	/// created by using buttonPrefab.
	/// </summary>
	/// <returns>
	/// The button or null.
	/// </returns>
	/// <param name='buttonIndex'>
	/// The index of the button, i.e. of the button properties, in the "buttonProps" list.
	/// </param>
	protected SelectionButton getOrAddButton(int buttonIndex) {
		SelectionButton button;
		getOrAddButton(buttonIndex, out button);
		return button;
	}

	private void OnEnable() {
		updateButtonContents();
	}

	/// <summary>
	/// Rebuilding the contents makes getAllTexts resolve the expressions again through
	/// LanguageManager.
	/// </summary>
	public virtual void onLanguageChanged() {
		updateButtonContents();
	}

	protected void updateButtonContents() {
		if (m_buttons != null) {
			for (int i = 0; i < m_buttons.Length; ++i) {
				updateButtonContents(i);
			}
		}
	}

	protected void updateButtonContents(int buttonPos) {
		updateButtonContents(buttonPos, buttonPosToID(buttonPos));
	}

	/// <summary>
	/// IDs within buttonProps get their textures and texts reapplied; a slot whose ID lies past the
	/// last button loses its button object.
	/// </summary>
	protected void updateButtonContents(int buttonPos, int buttonID) {
		if (buttonID < 0) {
			throw new ArgumentOutOfRangeException("the button position " + buttonPos + " resulted in the negative button ID " + buttonID);
		}
		else if (buttonID < this.buttonProps.Count) {
			SelectionButton button;
			getOrAddButton(buttonID, out button);
			if (button != null) {
				button.setContentTextures(this.buttonProps[buttonID].textures);
				button.setContentTexts(buttonProps[buttonID].getAllTexts());
			}
		}
		else if (this.m_buttons[buttonPos] != null) {
			GameObject.DestroyImmediate(this.m_buttons[buttonPos].gameObject);
		}
	}

	/// <summary>
	/// E.g. with 4 per row and scrollTop 2, slot 0 shows ID 8, and ID 10 sits in slot 2.
	/// </summary>
	protected int buttonPosToID(int buttonPos) {
		return buttonPos + this.scrollTop * calculateRowLength();
	}
	
	protected int buttonIDToPos(int buttonID) {
		return buttonID - this.scrollTop * calculateRowLength();
	}

	/// <summary>
	/// The slots are resized before they are refilled and positioned, because both loops run over
	/// m_buttons; the scroll bar is updated last, from the new layout.
	/// </summary>
	protected void updateButtonObjectCount() {
		CollHelper.resizeAndDestroyGameObjects(ref this.m_buttons, calculateMaxButtonsInArea());
		updateButtonContents();
		updateButtonTransforms();
		updateScrollerProperties(scroller);
	}

	/// <summary>
	/// Visible rows are floor(height/rowSeparation)+1 and total rows are ceil(count/rowLength);
	/// e.g. 5 total rows with 3 visible give MaxScroll 2 and ScrollHeight 0.6, the visible share of
	/// all rows.
	/// </summary>
	protected void updateScrollerProperties(ScrollBar scrollBar) {
		if (scrollBar != null) {
			int maxScrollPos = Mathf.FloorToInt(buttonArea.height / rowSeparation) + 1;
			int maxScrollTop = Mathf.CeilToInt(this.buttonProps.Count / (1 + Mathf.Floor(buttonArea.width / buttonSeparation)));
			scrollBar.MaxScroll = maxScrollTop - maxScrollPos;
			scrollBar.ScrollHeight = (float)maxScrollPos/(float)maxScrollTop;
		}
	}
}
