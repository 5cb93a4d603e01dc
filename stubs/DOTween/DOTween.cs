// Stand-in for DOTween: src only imports DG.Tweening and calls none of its members.
namespace DG.Tweening {
	public static class DOTween { }
}
