// Stand-in for Unity's TextGenerator: measures text with a placeholder font (glyphs half the font size wide).
using System;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public struct TextGenerationSettings
	{
		public int fontSize;
		public bool richText;
		public Vector2 generationExtents;
	}

	public class TextGenerator
	{
		static string[] Lines(string str, TextGenerationSettings settings)
		{
			str = str ?? string.Empty;
			if (settings.richText) str = Regex.Replace(str, "<[^>]*>", string.Empty);
			return str.Split('\n');
		}

		public float GetPreferredWidth(string str, TextGenerationSettings settings)
		{
			int longest = 0;
			foreach (var line in Lines(str, settings)) longest = Math.Max(longest, line.Length);
			return longest * settings.fontSize * 0.5f;
		}

		public float GetPreferredHeight(string str, TextGenerationSettings settings)
		{
			float rows = 0f;
			foreach (var line in Lines(str, settings))
			{
				float width = line.Length * settings.fontSize * 0.5f;
				// Wraps by width alone, even mid-word, whenever extents.x is positive. Unity
				// breaks at spaces, and only with wrap overflow set.
				rows += settings.generationExtents.x > 0f ? Math.Max(1f, (float)Math.Ceiling(width / settings.generationExtents.x)) : 1f;
			}
			return rows * settings.fontSize;
		}
	}
}
