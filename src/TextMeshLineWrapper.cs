using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class TextMeshLineWrapper : MonoBehaviour
{
	public readonly char[] wordSplitters = { ' ', ',', '.', ':', ';', '\t', '-', '+', '*' };

	[HideInInspector]
	public string expression;

	private TextMesh textMesh;
	[HideInInspector, SerializeField]
	private float maxWidth = 3;
	private string text;

	public string Text { get { return text; } }
	public float MaxWidth
	{
		get { return maxWidth; }
		set
		{
			// Widths of zero or less are ignored, and the text is rewrapped only when the width
			// really changes.
			if (value > 0 && value != maxWidth)
			{
				maxWidth = value;
				updateTextMesh();
			}
		}
	}
	public TextMesh TextHolder
	{
		get { return textMesh == null ? textMesh = GetComponent<TextMesh>() : textMesh; }
	}

	//when the GameObject with this script attached to it is enabled (Start is only called once). We need to check if the language has changed
	public virtual void OnEnable()
	{
		if (!string.IsNullOrEmpty(expression))
			text = LanguageManager.Instance.tryGetExpression(expression, true);

		updateTextMesh();
	}

	public void onLanguageChanged()
	{
		if (!string.IsNullOrEmpty(expression))
			text = LanguageManager.Instance.tryGetExpression(expression, true);

		updateTextMesh();
	}

	public void setText(string newText)
	{
		if (text != newText)
		{
			// Null becomes empty so that updateTextMesh, which skips null text, still clears the
			// mesh.
			text = newText ?? string.Empty;
			updateTextMesh();
		}
	}

	public void OnDrawGizmosSelected()
	{
		float offset = 0;
		// The TextAnchor index mod 3 gives the column: 0 left, 1 center, 2 right. With maxWidth 3
		// and center anchoring, the rays sit at x = -1.5 and x = 1.5.
		if (((int)TextHolder.anchor) % 3 == 1)
			offset = maxWidth / 2;
		else if (((int)TextHolder.anchor) % 3 == 2)
			offset = maxWidth;

		Gizmos.matrix = this.transform.localToWorldMatrix;
		Gizmos.DrawRay(Vector3.left * offset, Vector3.down * maxWidth);
		Gizmos.DrawRay(Vector3.right * (maxWidth - offset), Vector3.down * maxWidth);
	}

	private void updateTextMesh()
	{
		if (text != null)
		{
			if (textMesh == null)
				textMesh = GetComponent<TextMesh>();

			Font f = textMesh.font;
			if(f == null)//can't do anything without the font
				textMesh.text = text;
			else
				textMesh.text = splitStringToWidth(text, maxWidth, f, textMesh.fontSize, textMesh.fontStyle, textMesh.characterSize);
		}
	}

	private static string splitStringToWidth(string text, float width, Font font, int fontSize, FontStyle style, float characterSize)
	{
		if (text == null)
			return null;

		// Widths are indexed by the original positions, so cuts are collected first and the list
		// is edited afterwards.
		return new string(splitStringToWidth(new List<char>(text.ToCharArray()), getWidthsOfCharacters(text, font, fontSize, style, characterSize), width));
	}

	private static char[] splitStringToWidth(List<char> text, float[] characterWidths, float width)
	{
		// currentSeperator is the index just past the last separator on the line, the latest point
		// where a break won't split a word.
		int lineStart = 0, currentSeperator = 0;
		float sum = 0;

		int curInd = 0;

		Stack<int> cutPositions = new Stack<int>();
		while (curInd < text.Count)
		{
			if (text[curInd] == '\n')
			{
				sum = 0;
				lineStart = currentSeperator = ++curInd;
				continue;
			}
			else if ((sum += characterWidths[curInd]) > width)
			{
				sum = 0;
				// With no separator since the line start, the word alone is too wide, so the
				// overflowing character begins the next line.
				if (currentSeperator == lineStart)
				{
					sum = characterWidths[curInd];
					cutPositions.Push(curInd);

					lineStart = currentSeperator = ++curInd;
				}
				else
				{
					// Otherwise the line breaks at the last separator, and the width of the
					// carried-over word seeds the new line.
					for (int i = currentSeperator; i <= curInd; i++)
						sum += characterWidths[i];

					cutPositions.Push(lineStart = currentSeperator);
					curInd++;
				}
			}
			else
			{
				// char.IsSeparator matches Unicode space characters only, so tabs and punctuation
				// are not break points here.
				if (char.IsSeparator(text[curInd]))
					currentSeperator = ++curInd;
				else
					curInd++;
			}
		}

		// Popping the highest cut first means inserts and removals never shift cuts still waiting.
		while (cutPositions.Count != 0)
		{
			int cutPos = cutPositions.Pop();

			// Whitespace before the cut is dropped. A whitespace character at the cut is replaced
			// by the newline instead of having one inserted.
			while (cutPos > 0 && char.IsWhiteSpace(text[cutPos - 1]))
				text.RemoveAt(--cutPos);

			if (!char.IsWhiteSpace(text[cutPos]))
				text.Insert(cutPos++, '\n');
			else
				text[cutPos++] = '\n';

			//remove any leading white spaces.
			while (cutPos < text.Count && char.IsWhiteSpace(text[cutPos]))
				text.RemoveAt(cutPos);
		}

		return text.ToArray();
	}

	/// <summary>
	/// calculates a width for each character in a string with given parameters for the font.
	/// </summary>
	/// <param name="text">The string to calculate the widths of the characters</param>
	/// <param name="font">The font on which every character in the string is rendered upon</param>
	/// <param name="fontSize">The font size used to render each character</param>
	/// <param name="style">The font style used to render each character</param>
	/// <param name="characterSize">The size of all the characters. This value is usually given in percent, therefore the value that is used to scale every character is divided by 100</param>
	private static float[] getWidthsOfCharacters(string text, Font font, int fontSize, FontStyle style, float characterSize)
	{
		//we need to request<b> every</b> character of the string to be rendered into the font's texture, version 4.2
		font.RequestCharactersInTexture(text);

		float[] widths = new float[text.Length];

		for (int i = 0; i < widths.Length; i++)
		{
			CharacterInfo ci;
			// Characters the font cannot report keep width 0.
			if (font.GetCharacterInfo(text[i], out ci, fontSize, style))//let the font return a struct which contains the width and other parameters we're interested in
				widths[i] = characterSize * ci.width / 10;//no idea why we need to divide by 10
		}

		return widths;
	}
}
