// Stand-in for Unity UI's Text (holds its string, font and size; draws nothing).
namespace UnityEngine.UI
{
	public class Text : Graphic
	{
		public string text = string.Empty;
		public Font font;
		public int fontSize = 14;
		public bool supportRichText = true;

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			return new TextGenerationSettings { fontSize = fontSize, richText = supportRichText, generationExtents = extents };
		}
	}
}
