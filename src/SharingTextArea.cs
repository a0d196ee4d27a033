/*
 * Lays out text as one TextMesh per word, wrapping lines against the width of m_TextBounds. Build
 * parses the text and splits it on spaces and newlines, then destroys the previous meshes and
 * places each word. A word starting with "/" starts a new line, "^" indents by four word spacings,
 * "#n" places the prebuilt object m_TextObjects[n], and an "@" is removed and makes the word bold.
 * pointer is the horizontal cursor and linePointer the line's indentation. textNumber decreases
 * with each line, so line y is textNumber × lineHeight.
 */
#region Using

using UnityEngine;
using System;
using System.Collections.Generic;

#endregion

public class SharingTextArea : TextArea
{
	#region Public members
	
	#endregion
	
	#region Private and protected members
	
	/// <summary>
	/// Indentation given to a line started by automatic wrapping.
	/// </summary>
	private const float LINE_BREAK_TAB_SIZE = 40;

	#endregion

	#region Init

	protected override float GetLineBreakIndentation()
	{
		return LINE_BREAK_TAB_SIZE;
	}
	
	protected override void Build()
	{
		m_Text = ParseAndReplaceText(m_Text);
		
		if(m_Words != null)
		{
			m_Words.Clear();
			m_Words = null;
		}
		// Repeated separators produce empty entries. Each one still gets a mesh and moves the
		// cursor by at least the word spacing.
		m_Words = new List<string>(m_Text.Split(new char[]{'\u0020', '\n'}));
		
		int numWords = m_Words.Count;
		float pointer = 0;
		float linePointer = 0f;
		float scale = 1;
		float wordSpacing = m_WordSpacing;
		float lineHeight = m_LineHeight;
		int textNumber = 0;
		
		if(m_TextMeshes != null)
		{
			foreach(GameObject textMesh in m_TextMeshes)
			{
				Destroy(textMesh);
			}
			m_TextMeshes.Clear();
			m_TextMeshes = null;
		}
		m_TextMeshes = new List<GameObject>();
		
		
		
		m_LineCount++;
		GameObject lineObject = NewLine(textNumber);
		
		for(int currentWord = 0; currentWord < numWords; currentWord++)
		{
			bool boldStrings = false;
			bool textObject = false;
			int textObjectID = -1;
			GameObject letterTextMesh = null;
			string currentWordString = m_Words[currentWord];
			
			// A "/" word is used up entirely as a line break; the rest of it is not shown.
			if(currentWordString.IndexOf("/") == 0) // Line break
			{
				textNumber--;
				pointer = 0;
				linePointer = 0;
				
				m_LineCount++;
				lineObject = NewLine(textNumber);
				continue;
			}
			
			if(currentWordString.IndexOf("^") == 0) // TAB for new line
			{
				// With a word spacing of 10 this indents by 40. The indent then applies to every
				// later word until a break or a wrap replaces it.
				linePointer = 4 * wordSpacing;
				currentWordString = currentWordString.Substring(1);
			}
			
			if(currentWordString.IndexOf("#") == 0) // Identifier for custom text objects
			{
				textObject = true;
				// Only one digit is read, so "#12" selects object 1.
				textObjectID = int.Parse(currentWordString[1].ToString());
			}
			else
			{
				if(currentWordString.Contains("@"))
				{
					// Only the first "@" is removed, whether it starts the word or sits inside it.
					int boldCharIndex = currentWordString.IndexOf("@");
					if(boldCharIndex == 0)
					{
						currentWordString = currentWordString.Substring(1);
					}
					else
					{
						currentWordString = currentWordString.Substring(0, boldCharIndex) + currentWordString.Substring(boldCharIndex + 1);
					}
					letterTextMesh = (GameObject)Instantiate(m_BoldTextPrefab);
					letterTextMesh.GetComponent<TextMesh>().renderer.material.color = m_LetterColor;
					boldStrings = true;
				}
				else // Normal object
				{
					letterTextMesh = (GameObject)Instantiate(m_NormalTextPrefab);
					letterTextMesh.GetComponent<TextMesh>().renderer.material.color = m_LetterColor;
				}
			}
			
			if(letterTextMesh != null && !textObject)
			{
				letterTextMesh.transform.parent = lineObject.transform;
				letterTextMesh.transform.localPosition = new Vector3(pointer + linePointer, textNumber * lineHeight, 0);
				letterTextMesh.transform.localScale = Vector3.one * ((float)m_CharacterSize * scale);
				
				TextMesh letterTextMeshComponent = letterTextMesh.GetComponent<TextMesh>();
				letterTextMeshComponent.text = currentWordString;
				
				pointer += (letterTextMeshComponent.renderer.bounds.extents.x * 2) + wordSpacing;
				
				// Example: bounds extents.x of 200 give a width of 400. If pointer + linePointer
				// exceeds 400, the word moves to a new line at x = 40, and pointer restarts from
				// its width plus spacing.
				if(pointer + linePointer > (m_TextBounds.bounds.extents.x * 2))
				{
					textNumber--;
					pointer = 0;
					
					m_LineCount++;
					lineObject = NewLine(textNumber);
					
					linePointer = GetLineBreakIndentation();

					letterTextMesh.transform.parent = lineObject.transform;
					letterTextMesh.transform.localPosition = new Vector3(linePointer, textNumber * lineHeight, 0);
					pointer += (letterTextMeshComponent.renderer.bounds.extents.x * 2) + wordSpacing;
				}
				
				if(boldStrings)
				{
					// The bold offset is applied after placement, and its x also pushes the cursor
					// right.
					letterTextMesh.transform.localPosition += boldTextOffset;
					pointer += boldTextOffset.x;
				}
				
				SetClippingShaderOnTextChildren(letterTextMesh);
				m_TextMeshes.Add(letterTextMesh);
			}
			else
			{
				GameObject textObj = m_TextObjects[textObjectID];
				textObj.transform.parent = lineObject.transform;
				// Adding the object's half width places it by its centre, so its left edge starts
				// at the cursor.
				textObj.transform.localPosition = new Vector3(pointer + textObj.renderer.bounds.extents.x + linePointer, textNumber * lineHeight + m_TextObjectOffsetY, 0);
				
				pointer += (textObj.renderer.bounds.extents.x * 2) + wordSpacing;
				
				SetClippingShaderOnChildren(textObj);
			}
		}

		if(m_AlignCenter)
		{
			AlignCenter();
		}
	}
	
	#endregion
	
}
