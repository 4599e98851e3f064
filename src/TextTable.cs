using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is a simple script that aligns TextMeshes into a table format.
/// Most of the code implements functionality for getting and setting values of the individual cells.
/// </summary>
public class TextTable : MonoBehaviour
{
	[SerializeField][HideInInspector]
	protected TextAlignment[] columnAlignments;
	[SerializeField][HideInInspector]
	protected float[] columnX;

	[SerializeField][HideInInspector]
	protected Font headerFont;
	[SerializeField][HideInInspector]
	protected float headerCharacterSize;
	[SerializeField][HideInInspector]
	protected int headerFontSize;

	[SerializeField][HideInInspector]
	protected Font containingFont;
	[SerializeField][HideInInspector]
	protected float containingCharacterSize;
	[SerializeField][HideInInspector]
	protected int containingFontSize;

	[SerializeField][HideInInspector]
	protected Color headerColor = Color.white;
	[SerializeField][HideInInspector]
	protected Color containingColor = Color.white;

	[SerializeField][HideInInspector]
	protected TextMesh[] headerTexts;
	private List<TextMesh[]> containingText;
	[SerializeField][HideInInspector]
	protected float rowHeight = 1;

	public Vector3 localTextRotation = Vector3.zero;
	
	private bool m_isActive;
	
	// ---- Properties ----
	
	public bool Show
	{
		get 
		{
			return m_isActive;
		}
		set
		{
			for(int i = 0; i < this.transform.childCount; i++)
				this.transform.GetChild(i).gameObject.SetActive(value);
			m_isActive = value;
		}
	}
	
	// For some reason the inactive UI elements where enabled once per match, and that was a problem.
	void Update()
	{
		for(int i = 0; i < this.transform.childCount; i++)
			this.transform.GetChild(i).gameObject.SetActive(Show);
	}
	
	/// <summary>
	/// Gets or sets number of columns. If the setter decreases this number any data in the removed columns will be lost.
	/// </summary>
	/// <value>The number of columns.</value>
	public int NumberOfColumns
	{
		get {return headerTexts == null || headerTexts.Length == 0 ? 0 : headerTexts.Length;}
		set
		{
			int oldColumns = NumberOfColumns;
			if(value < 0)
				throw new System.ArgumentException();
			if(oldColumns != value)
			{
				CollHelper.resizeAndDestroyGameObjects(ref headerTexts, value);
				
				//Appends or removes the elements in the containing texts along with the collection it self.
				if(containingText != null)
				{
					for(int i = 0; i < containingText.Count; i++)
						containingText[i] = CollHelper.resizeAndDestroyGameObjects(containingText[i], value);
				}
				
				System.Array.Resize(ref columnX, value);
				
				System.Array.Resize(ref columnAlignments, value);
			}
		}
	}
	
	/// <summary>
	/// Gets or sets the font of the header.
	/// </summary>
	/// <value>The header font.</value>
	public Font HeaderFont
	{
		get {return headerFont;}
		set
		{
			if(headerTexts != null)
				foreach(TextMesh mesh in headerTexts)
					setFont(mesh, value);
			headerFont = value;
		}
	}

	/// <summary>
	/// Gets or sets the size of the header font.
	/// </summary>
	/// <value>The size of the header font.</value>
	public int HeaderFontSize
	{
		get {return headerFontSize;}
		set
		{
			if(headerTexts != null)
				foreach(TextMesh mesh in headerTexts)
					if(mesh != null)
						mesh.fontSize = value;
			headerFontSize = value;
		}
	}

	/// <summary>
	/// Gets or sets the character size of the text in the header.
	/// </summary>
	/// <value>Header character size.</value>
	public float HeaderCharacterSize
	{
		get {return headerCharacterSize;}
		set
		{
			if(headerTexts != null)
				foreach(TextMesh mesh in headerTexts)
					if(mesh != null)
						mesh.characterSize = value;
			headerCharacterSize = value;
		}
	}
	
	/// <summary>
	/// Gets or sets the font used in the non header rows.
	/// </summary>
	/// <value>The font.</value>
	public Font ContainingFont
	{
		get {return containingFont;}
		set
		{
			if(value != containingFont)
			{
				foreach(TextMesh mesh in containingMeshEnumerator())
					setFont(mesh, value);
				containingFont = value;
			}
		}
	}
	
	/// <summary>
	/// Gets or sets the size of the containing font.
	/// </summary>
	/// <value>The size of the containing font.</value>
	public int ContainingFontSize
	{
		get {return containingFontSize;}
		set
		{
			if(containingFontSize != value)
			{
				foreach(TextMesh mesh in containingMeshEnumerator())
					if(mesh != null)
						mesh.fontSize = value;
				containingFontSize = value;
			}
		}
	}
	
	/// <summary>
	/// Gets or sets the character size to be used in the non header rows.
	/// </summary>
	/// <value>The character size.</value>
	public float ContainingCharacterSize
	{
		get {return containingCharacterSize;}
		set
		{
			if(containingCharacterSize != value)
			{
				foreach(TextMesh mesh in containingMeshEnumerator())
					if(mesh != null)
						mesh.characterSize = value;
				containingCharacterSize = value;
			}
		}
	}
	
	/// <summary>
	/// Gets or sets the color of any header texts or meshes.
	/// </summary>
	/// <value>The color of the header.</value>
	public Color HeaderColor
	{
		get {return headerColor;}
		set
		{
			if(headerColor != value)
			{
				if(headerTexts != null)
					foreach(TextMesh mesh in headerTexts)
						if(mesh != null)
							mesh.color = value;
				headerColor = value;
			}
		}
	}
	
	
	/// <summary>
	/// Gets or sets the color of any containing rows, not including the header.
	/// </summary>
	/// <value>The color of the containing.</value>
	public Color ContainingColor
	{
		get {return containingColor;}
		set
		{
			if(containingColor != value)
			{
				foreach(TextMesh mesh in containingMeshEnumerator())
					if(mesh != null)
						mesh.color = value;
				containingColor = value;
			}
		}
	}
	
	/// <summary>
	/// Gets or sets the height of the rows.
	/// </summary>
	/// <value>The height of the row.</value>
	public float RowHeight
	{
		get {return rowHeight;}
		set
		{
			if(rowHeight != value)
			{
				if(containingText != null)
					for(int i = 0; i < containingText.Count; i++)
						if(containingText[i] != null)
							foreach(TextMesh mesh in containingText[i])
								if(mesh != null)
									mesh.transform.setLocalY(-value * (i + 1));
				rowHeight = value;
			}
		}
	}
	
	/// <summary>
	/// Gets the number of rows.
	/// </summary>
	/// <returns>The number of rows.</returns>
	public virtual int getNumberOfRows()
	{
		return containingText == null ? 0 : containingText.Count;
	}
	
	/// <summary>
	/// Gets the content of the header as a list of strings. Any empty cell will result in an empty entry.
	/// </summary>
	/// <returns>The header.</returns>
	public string[] getHeader()
	{
		return headerTexts == null ? null : CollHelper.convert(headerTexts.Clone() as TextMesh[], meshToString);
	}

	/// <summary>
	/// Sets the header text on the specified column.
	/// </summary>
	/// <param name="column">Column to set the text on.</param>
	/// <param name="text">The text to set.</param>
	public void setHeader(int column, string text)
	{
		getOrAddHeaderMesh(column).text = text;
	}
	
	/// <summary>
	/// Sets the text on a give row and column.
	/// </summary>
	/// <param name="row">Row to set the text on.</param>
	/// <param name="column">Column to set the text on.</param>
	/// <param name="text">What the text will be set to.</param>
	public virtual void setString(int row, int column, string text)
	{
		getOrAddContainingMesh(row, column).text = text;
	}

	/// <summary>
	/// Gets the content of the row (including the header) as a list of strings. Any empty cell will result in an empty entry.
	/// </summary>
	/// <returns>The row.</returns>
	public virtual string[] getStringRow(int row)
	{
		if(containingText == null)
			throw new System.IndexOutOfRangeException();
		
		TextMesh[] meshRow = containingText[row];
		return meshRow == null ? new string[NumberOfColumns] : CollHelper.convert(meshRow, x => x == null ? null : x.text);
	}
	
	
	// ---- Column functions ----
	
	public float getColumnX(int index)
	{
		return columnX[index];
	}
	public void setColumnX(int index, float x)
	{
		if(columnX[index] != x)
		{
			columnX[index] = x;
			foreach(TextMesh mesh in columnMeshEnumerator(index))
				if(mesh != null)
					mesh.transform.setLocalX(x);
		}
	}
	public TextAlignment getColumnAlignment(int index)
	{
		return columnAlignments[index];
	}
	public void setColumnAlignment(int index, TextAlignment alignment)
	{
		if(columnAlignments[index] != alignment)
		{
			foreach(TextMesh mesh in columnMeshEnumerator(index))
				setAlignment(mesh, alignment);
			columnAlignments[index] = alignment;
		}
	}
	
	/// <summary>
	/// Removes the specified n last rows of the table.
	/// </summary>
	/// <returns><c>true</c>, if rows were removed, <c>false</c> otherwise.</returns>
	/// <param name="maxSize">Expected remaining rows.</param>
	public bool resizeNumOfRowsIfLarger(int maxSize)
	{
		if(maxSize < 0)
			throw new System.IndexOutOfRangeException("Expected a number greater or equal to 0, got " + maxSize);
		
		if(containingText != null)
		{
			bool removedAnyRows = false;
			while(containingText.Count > maxSize)
			{
				TextMesh[] texts = containingText[containingText.Count-1];
				if(texts != null)
					foreach(TextMesh text in texts)
						if(text != null)
							GameObject.DestroyImmediate(text.gameObject);
				containingText.RemoveAt(containingText.Count-1);
				removedAnyRows = true;
			}
			return removedAnyRows;
		}
		return false;
	}
	
	/// <summary>
	/// Adds an empty row to the table
	/// </summary>
	public virtual void addRow()
	{
		(containingText ?? (containingText = new List<TextMesh[]>())).Add(new TextMesh[NumberOfColumns]);
	}

	/// <summary>
	/// Adds a row with strings.
	/// </summary>
	/// <param name="texts">Resp text on a column.</param>
	public virtual void addRow(params string[] texts)
	{
		if(texts.Length > NumberOfColumns)
			throw new System.ArgumentException();
		
		TextMesh[] meshRow = new TextMesh[NumberOfColumns];
		(containingText ?? (containingText = new List<TextMesh[]>())).Add(meshRow);
		int row = containingText.Count - 1;
		for(int i = 0; i < texts.Length; i++)
			getOrAddContainingMesh(row, i).text = texts[i];
	}
	
	/// <summary>
	/// Sets the text on an entire row and any remaining cells on the same row will be losed.
	/// </summary>
	/// <param name="row">The row to write to.</param>
	/// <param name="texts">Strings where index i cooresponds to column i.</param>
	/// <exception cref="System.ArgumentException">If there i strings.Length is greater than NumberOfColumns.</exception>
	/// <exception cref="System.ArgumentNullException">If strings is null.</exception>
	/// <exception cref="System.ArgumentOutOfRangeException">If row is less then 0.</exception>
	public virtual void setRow(int row, params string[] texts)
	{
		if(texts == null)
			throw new System.ArgumentNullException();
		if(texts.Length > NumberOfColumns)
			throw new System.ArgumentException("Recived a row with " + texts.Length + " columns but table only has " + NumberOfColumns + " columns");
		if(row < 0)
			throw new System.ArgumentOutOfRangeException("Row number cannot be negative, got " + row);
		
		for(int i = 0; i < texts.Length; i++)
			getOrAddContainingMesh(row, i).text = texts[i];
	}

	/// <summary>
	/// Enumerates the row at index row.
	/// </summary>
	/// <returns>An IEnumerable of the row.</returns>
	/// <param name="row">Index of the row.</param>
	public virtual IEnumerable<string> columnStringEnumerator(int row)
	{
		return CollHelper.convertEnumerable(columnMeshEnumerator(row), meshToString);
	}

	/// <summary>
	/// An IEnumerator over the header.
	/// </summary>
	/// <returns>If the header is empty this will return null.</returns>
	public IEnumerable<string> HeaderStringEnumerator()
	{
		return  headerTexts == null ? null : CollHelper.convertEnumerable(headerTexts, meshToString);
	}
	
	
	private TextMesh getOrAddHeaderMesh(int column)
	{
		if(headerTexts[column] == null)
		{
			headerTexts[column] = new GameObject("Header" + column).AddComponent<TextMesh>();
			setAlignment(headerTexts[column], columnAlignments[column]);
			setFont(headerTexts[column], headerFont);
			headerTexts[column].fontSize = headerFontSize;
			headerTexts[column].color = headerColor;
			headerTexts[column].characterSize = headerCharacterSize;
			headerTexts[column].transform.parent = this.transform;
			headerTexts[column].transform.localPosition = new Vector3(columnX[column], 0);
			headerTexts[column].transform.localEulerAngles = localTextRotation;
		}
		return headerTexts[column];
	}
	
	private TextMesh getOrAddContainingMesh(int row, int column)
	{
		if(column < 0 || column >= NumberOfColumns)
			throw new System.IndexOutOfRangeException();
		
		TextMesh[] meshRow = getOrAddRow(row);
		if(meshRow[column] == null)
		{
			meshRow[column] = new GameObject("Text Mesh").AddComponent<TextMesh>();
			setAlignment(meshRow[column], columnAlignments[column]);
			setFont(meshRow[column], containingFont);
			meshRow[column].fontSize = containingFontSize;
			meshRow[column].color = containingColor;
			meshRow[column].characterSize = containingCharacterSize;
			meshRow[column].transform.parent = this.transform;
			meshRow[column].transform.localPosition = new Vector3(columnX[column], -rowHeight * (row + 1));
			meshRow[column].transform.localEulerAngles = localTextRotation;
		}
		return meshRow[column];
	}
	
	private TextMesh[] getOrAddRow(int row)
	{
		if(row < 0)
			throw new System.IndexOutOfRangeException();
		if(containingText == null)
			containingText = new List<TextMesh[]>();
		
		while(containingText.Count <= row)
			containingText.Add(new TextMesh[NumberOfColumns]);
		return containingText[row];
	}
	
	private IEnumerable<TextMesh> columnMeshEnumerator(int index) 
	{
		yield return headerTexts == null ? null : headerTexts[index];
		
		if(containingText != null)
			foreach(TextMesh[] texts in containingText)
				yield return texts[index];
	}
	
	private IEnumerable<TextMesh> containingMeshEnumerator()
	{
		if(containingText != null)
			foreach(TextMesh[] row in containingText)
				foreach(TextMesh text in row)
					yield return text;
	}
	
	// This name is a little clunky but works well inside an CollHelper.convert 
	private static string meshToString(TextMesh mesh)
	{
		return mesh == null ? null : mesh.text;
	}
	
	
	
	private static void setFont(TextMesh mesh, Font font)
	{
		if(mesh != null && font != null)
		{
			mesh.font = font;
			mesh.renderer.sharedMaterial = font.material;
		}
	}
	
	/// <summary>
	/// Sets the alignment of text in a mesh
	/// </summary>
	/// <param name="mesh">Mesh to use. If mesh is null nothing will happen.</param>
	/// <param name="alignment">Alignment.</param>
	private static void setAlignment(TextMesh mesh, TextAlignment alignment)
	{
		if(mesh != null)
		{
			mesh.alignment = alignment;
			mesh.anchor = (TextAnchor)((int)alignment + 6);
		}
	}
}
