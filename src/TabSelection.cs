/*
 * Turns a single-selection grid into tabs, where each button index owns a page object. Changing
 * the selection hides the previous page and shows the new one. Awake leaves only the selected page
 * visible.
 */
using System;
using UnityEngine;

public class TabSelection : SingleSelectionGrid
{
	[HideInInspector,SerializeField]
	private GameObject[] pages;

	public override int ButtonCount
	{
		get { return base.ButtonCount; }
		set
		{
			base.ButtonCount = value;
			// Keeps one page slot per button. Shrinking drops the trailing pages, and growing adds
			// empty slots.
			Array.Resize(ref pages, value);
		}
	}

	public override void Awake()
	{
		base.Awake();
		this.selectionListener += onSelectionChanged;

		for (int i = 0; i < pages.Length; i++)//first we want to hide all the views
			setPageActive(i, SelectedID == i);
	}

	public ReadOnlyArray<GameObject> getPages()
	{
		return ReadOnlyArray<GameObject>.instantiateOrNull(pages);
	}

	public void setPage(GameObject page, int index)
	{
		if (index < 0 || pages == null || index >= pages.Length)
			throw new IndexOutOfRangeException();

		pages[index] = page;
	}

	private void onSelectionChanged(SingleSelectionGrid grid, int newSelection, int previousSelection)
	{
		setPageActive(previousSelection, false);
		setPageActive(newSelection, true);
	}

	public void setPageActive(int index, bool active)
	{
		if (index >= 0 && pages[index] != null)
			pages[index].SetActive(active);
	}
}
