/*
 * A text table that keeps every row in containingStrings while the base TextTable shows at most
 * maxRows of them. The visible window starts at the attached ScrollBar's ScrollPosition, rounded.
 * Writes go to the full list first and are copied to the base only when the row falls inside the
 * window. Adding rows or changing maxRows recomputes the bar's range and thumb height. The bar's
 * listener redraws the window when the rounded position changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**<summary>Doesn't save empty rows</summary>*/
public class ScrollableTable : TextTable {

    private List<string[]> containingStrings = new List<string[]>();

    [SerializeField, HideInInspector]
    private ScrollBar scroller;

    [HideInInspector, SerializeField]
    private int maxRows = 10;

    private bool scrollListenerAdded = false;

    public ScrollBar Scroller {
        get { return scroller; }
        set {
            if (value == null) {
                scrollListenerAdded = false;
            } else {
                updateScrollProperties(value);

                // A listener is added each time a non-null bar is assigned.
                value.scrollListener += onScroll;

                // A previous value of -1 never rounds to the same value as a clamped position, so
                // the window is always redrawn.
                onScroll(-1, value.ScrollPosition);

                scrollListenerAdded = true;
            }
            scroller = value;
        }
    }


    public int MaxRows {
        get { return maxRows; }
        set {
            if (value < 1) {
                value = 1;
            }
            if (value != maxRows) {
                resizeNumOfRowsIfLarger(value);
                maxRows = value;

                updateScrollProperties(scroller);
            }
        }
    }

    public void Awake() {
        // Covers a bar assigned through serialization, where the property setter did not run.
        if (scroller != null && !scrollListenerAdded) {
            scroller.scrollListener += onScroll;
            scrollListenerAdded = true;

            // Passing 0 as the previous value means the redraw happens only if the stored position
            // does not round to 0.
            onScroll(0, scroller.ScrollPosition);
        }
    }




    public override void setString(int row, int column, string text) {
        // The full list is indexed by the absolute row.
        containingStrings[row][column] = text;
        // Converts the row to a visible index: a position of 3.4 rounds to 3, so absolute row 5
        // becomes visible row 2.
        row -= Scroller == null ? 0 : Mathf.RoundToInt(scroller.ScrollPosition);
        if (row >= 0 && row < maxRows) {
            base.setString(row, column, text);
        }
    }

    public override string[] getStringRow(int row) {
        return containingStrings[row];
    }

    public override void addRow() {
        containingStrings.Add(new string[NumberOfColumns]);
        // Base rows grow only until the window is full; later rows exist only in the full list.
        if (base.getNumberOfRows() < maxRows) {
            base.addRow();
        }
        updateScrollProperties(scroller);
    }

    public override int getNumberOfRows() {
        return containingStrings.Count;
    }

    public override void addRow(params string[] texts) {
        Debug.Log("addRow");
        int numCols = NumberOfColumns;
        if (texts.Length > numCols) {
            throw new ArgumentException();
        } else if (texts.Length == numCols) {
            // A full-length array is stored as the caller's own array.
            containingStrings.Add(texts);
        } else {
            // A shorter input is padded with null entries up to the column count.
            string[] fullTexts = new string[numCols];
            Array.Copy(texts, fullTexts, texts.Length);

            containingStrings.Add(fullTexts);
        }
        if (base.getNumberOfRows() < maxRows) {
            base.addRow(texts);
        }
        updateScrollProperties(scroller);
    }

    public override void setRow(int row, params string[] texts) {
        if (row < 0 || row >= containingStrings.Count) {
            throw new IndexOutOfRangeException();
        }
        int numCols = NumberOfColumns;
        if (texts.Length > numCols) {
            throw new ArgumentException();
        }

        string[] fullCols;
        if (texts.Length == numCols) {
            fullCols = texts;
        } else {
            fullCols = new string[numCols];
            Array.Copy(texts, fullCols, texts.Length);
        }
        containingStrings[row] = fullCols;

        int scrollRow = Scroller == null ? 0 : Mathf.RoundToInt(scroller.ScrollPosition);
        row -= scrollRow;

        if (row >= 0 && row < maxRows) {
            base.setRow(row, texts);
        }
    }

    public override IEnumerable<string> columnStringEnumerator(int row) {
        if (row < 0 || row >= NumberOfColumns) {
            throw new IndexOutOfRangeException();
        }
        return containingStrings.convertEnumerable((x) => x[row]);
    }

    public void updateScrollProperties(ScrollBar scroll) {
        if (scroll != null) {
            // For example, 25 rows with maxRows 10 give MaxScroll 15 and ScrollHeight 10/25 = 0.4.
            int scrollAmount = Mathf.Max(0, containingStrings.Count - maxRows);
            scroll.MaxScroll = scrollAmount;
            scroll.ScrollHeight = scrollAmount == 0 ? 1 : maxRows / (float)containingStrings.Count;
        }
    }


    private void onScroll(ScrollBar scrollBar, float previousScroll, float newScroll) {
        // Ignores events from any bar other than the one currently assigned.
        if (Scroller == scrollBar) {
            onScroll(previousScroll, newScroll);
        }
    }

    private void onScroll(float previousScroll, float newScroll) {
        int roundNewScroll = Mathf.RoundToInt(newScroll);
        // Only a change of whole row redraws: moving from 2.4 to 2.6 rounds from 2 to 3 and
        // redraws.
        if (roundNewScroll != Mathf.RoundToInt(previousScroll)) {
            setScroll(roundNewScroll);
        }
    }

    private void setScroll(int firstRow) {
        if (containingStrings.Count > 0) {
            // An empty table does nothing, while a non-empty one rejects a start row outside it.
            if (firstRow < 0 || firstRow >= containingStrings.Count) {
                throw new ArgumentOutOfRangeException("Expected a number greater or equal to 0 and less than " + containingStrings.Count + ". Got " + firstRow);
            } else {
                // Near the end the window shrinks: 25 rows starting at 20 with maxRows 10 set 5
                // rows.
                int numberOfRowsToSet = Mathf.Min(containingStrings.Count - firstRow, maxRows);
                resizeNumOfRowsIfLarger(numberOfRowsToSet);

                for (int i = 0; i < numberOfRowsToSet; ++i) {
                    base.setRow(i, containingStrings[firstRow + i]);
                }
            }
        }
    }
}
