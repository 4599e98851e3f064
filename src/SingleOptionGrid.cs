/*
 * Ties a SingleSelectionGrid to a public static property, found by reflection under optionName, on
 * Options when saving on change and on TemporaryOptions otherwise. Awake resolves the property and
 * subscribes to the grid's selection listener. OnEnable copies the property's value into the grid,
 * and each selection change writes it back and saves the options file if m_saveOptionsOnChange is
 * set. Bool options map to trueSelection, and int options use the selection ID directly.
 */
using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// Needs an option name for Loading/saving the options value. Needs a
/// SingleSelectionGrid.
/// </summary>
[RequireComponent(typeof(SingleSelectionGrid))]
public class SingleOptionGrid : MonoBehaviour {
	[HideInInspector]
	public string optionName;
	[HideInInspector]
	public int trueSelection;
    public bool m_saveOptionsOnChange = true;

	private PropertyInfo optionProperty;
	private SingleSelectionGrid grid;

	public void Awake() {
		// The null check keeps the listener from being added twice if Awake runs again.
		if (grid == null) {
			grid = this.GetComponent<SingleSelectionGrid>();
			grid.selectionListener += onSelectionChange;
		}
		if (!String.IsNullOrEmpty(optionName)) {
			if (m_saveOptionsOnChange) {
				optionProperty = typeof(Options).GetProperty(optionName, BindingFlags.Static |
				                                             BindingFlags.Public);
			}
			else {
				optionProperty = typeof(TemporaryOptions).GetProperty(optionName, BindingFlags.Static |
				                                             BindingFlags.Public);
			}
			if (optionProperty == null) {
				Debug.LogError("Could not find the property called " + optionName);
			}
			else if (!optionProperty.CanRead) {
				Debug.LogError("The option " + optionName + " cannot be read");
			}
			else if (!optionProperty.CanWrite) {
				Debug.LogError("The option " + optionName + " cannot be written");
			}
		}
	}

	private void OnEnable() {
		getSelectionFromOptions();
	}

	public void onSelectionChange(SingleSelectionGrid selectionGrid, int newSelection, int previousSelection) {
		// Events from any other grid are ignored.
		if (selectionGrid == grid) {
			setOption(newSelection);
		}
	}

	public void getSelectionFromOptions() {
		Type optionType = optionProperty.PropertyType;
		if (optionType == typeof(bool)) {
			if ((bool)optionProperty.GetValue(null, null)) {
				grid.SelectedID = trueSelection;
			}
			else {
				// With zero selection allowed, false shows no selection (-1), or 0 if
				// trueSelection is negative. Otherwise some other item is picked: trueSelection 0
				// gives 1, and trueSelection 2 gives 0.
				if (grid.AllowZeroSelection) {
					grid.SelectedID = (trueSelection < 0) ? 0 : -1;
				}
				else {
					grid.SelectedID = (trueSelection == 0) ? 1 : 0;
				}
			}
		}
		else if (optionType == typeof(int)) {
			grid.SelectedID = (int)optionProperty.GetValue(null, null);
		}
		else {
			// Only bool and int properties are handled.
			throw new NotImplementedException("Cannot set selection to type of " + optionType);
		}
	}

	private void setOption(int selectionID) {
		Type optionType = optionProperty.PropertyType;
		if (optionType == typeof(bool)) {
			// The option is true only when the selected ID equals trueSelection, so with
			// trueSelection 1, selecting 3 stores false.
			optionProperty.SetValue(null, selectionID == trueSelection, null);
		    if (m_saveOptionsOnChange) {
		        Options.saveOptionsFile();
		    }
		}
		else if (optionType == typeof(int)) {
			optionProperty.SetValue(null, selectionID, null);
		    if (m_saveOptionsOnChange) {
		        Options.saveOptionsFile();
		    }
		}
	}
}
