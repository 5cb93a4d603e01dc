// Stand-in for the third-party Thai text library that reshapes Thai marks for a font; nothing is drawn here, so the text comes back as it is.
public static class ThaiFontAdjuster {
	public static string Adjust(string s) {
		return s;
	}
}
