using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class TextMeshField : MonoBehaviour
{
	public const string CURSOR_SYMBOL = "|";
	public const string SELECTION_START_SYMBOL = "[";
	public const string SELECTION_END_SYMBOL = "]";
	public const string GUI_CONTROL_NAME = "hiddenTextField";

	private readonly Rect GUI_RECT = new Rect(90, 100, 200, 25);

	public Rect fieldRect;

	/// <summary>
	/// When the user hits any of the removeFocusKeys, then the focus is removed.
	/// </summary>
	public readonly string[] removeFocusKeys = new string[] { "escape", "return", "#return" };

	public int maxLength = 25;

	public static TextMeshField focusedField;

	public bool DEBUGGetEditor;

	public string StoredString
	{
		get
		{
			if (Application.isPlaying)
				return storedString;
			else
				return (textHolder == null ? textHolder = GetComponent<TextMesh>() : textHolder).text;
		}
		set
		{
			if (textHolder == null)
				textHolder = GetComponent<TextMesh>();

			if (!Application.isPlaying)
				textHolder.text = value;

			storedString = value;
		}
	}

	/// <summary>
	/// The string which contains the currently written string by the user. When the focus is removed, then the TextMesh's text will be restored to whatever is in this variable.
	/// </summary>
	private string storedString;

	private TextMesh textHolder;

	private bool hasFocus;
	public bool HasFocus
	{
		get { return hasFocus; }
		set
		{
			if (hasFocus != value)
			{
				if (value)
				{
					if (focusedField != null && focusedField != this)
						focusedField.HasFocus = false;
					
					focusedField = this;
				}
				else
				{
					Debug.Log("I lost it");
					txtEditor = null;
					textHolder.text = storedString;

					if (focusedField == this)
						focusedField = null;
				}

				hasFocus = value;
			}
		}
	}


	public void Awake()
	{
		if (textHolder == null)
			textHolder = GetComponent<TextMesh>();

		storedString = textHolder.text;
	}

	public void OnDisable()
	{
		HasFocus = false;
	}

	public void Update()
	{
		if (!hasFocus && Input.GetMouseButton(0))
		{
			if (GameMathHelper.getInstance().mouseIntersectsLocalRect(fieldRect, transform))
				HasFocus = true;
		}
	}

	private TextEditor txtEditor;
	public void OnGUI()
	{
		if (hasFocus)
		{
			Event current = Event.current;
			if (removeFocusKeys.Any(x => current.Equals(Event.KeyboardEvent(x))))
			{
				HasFocus = false;
				return;
			}

			GUI.SetNextControlName(GUI_CONTROL_NAME);
			GUI.FocusControl(GUI_CONTROL_NAME);
			storedString = GUI.TextArea(GUI_RECT, storedString, maxLength);//this is the reason for all of this bullshit

			if(txtEditor == null)
			{
				try
				{
					txtEditor = (TextEditor) GUIUtility.QueryStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
					if(txtEditor != null)
						txtEditor.SelectAll();
				}
				catch(KeyNotFoundException)
				{ }//this may happen, we don't care, it's not important right now
				finally
				{
					Debug.Log("found text editor " + (txtEditor != null));
				}
			}

			if (txtEditor == null)
				textHolder.text = storedString;
			else if (txtEditor.hasSelection)
				textHolder.text = storedString.Insert(Mathf.Max(txtEditor.pos, txtEditor.selectPos), SELECTION_END_SYMBOL)
												.Insert(Mathf.Min(txtEditor.pos, txtEditor.selectPos), SELECTION_START_SYMBOL);
			else
				textHolder.text = storedString.Insert(txtEditor.pos, CURSOR_SYMBOL);
		}
	}

	public void OnDrawGizmosSelected()
	{
		Gizmos.matrix = this.transform.localToWorldMatrix;
		Gizmos.color = Color.green;
		Gizmos.DrawWireCube(fieldRect.center, fieldRect.getSize());
	}
}
