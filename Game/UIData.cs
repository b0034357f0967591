/*
 * Maps each font type to its configured entry by position.
 */
using UnityEngine;
using System;

[Serializable]
public class UIData : ScriptableObject
{
	[SerializeField] private TextLabel.FontConfig[] m_FontConfigList;
	
	public TextLabel.FontConfig GetFontConfig( TextLabel.FontType _font_type )
	{
		int index = (int)_font_type;
		// The enum value is used as the index, so value 2 reads the third entry.
		if ( index < m_FontConfigList.Length )
			return m_FontConfigList[ index ];

		return null;
	}
}
