/*
 * Checks three helpers on their own: TextManager's language switch with its English fallback,
 * Spawner's cap on live instances, and LineUtils' segment crossing test, each against the values
 * its assertions name.
 */
using UnityEngine;
using Xunit;

public class MissingClassesTests
{
    [Fact]
    public void TextManagerFollowsTheLanguageFallsBackToEnglishAndKeepsAMissingKey()
    {
        var texts = Singleton<TextManager>.GetInstance();
        texts.SetLang("cn");
        string chinese = texts.GetText("RESTART_CONFIRM");
        Assert.Equal("cn", Singleton<GameStatus>.GetInstance().language);
        Assert.Equal("cn", texts.ui_resource_prefix);

        // Russian gets no table of its own here, so both the text and the resource prefix come out
        // as English, as the explicit English lookup below confirms.
        texts.SetLang("ru");
        string english = texts.GetText("RESTART_CONFIRM");
        Assert.NotEqual(chinese, english);
        Assert.Equal("en", texts.ui_resource_prefix);
        texts.SetLang("en");
        Assert.Equal(english, texts.GetText("RESTART_CONFIRM"));
        Assert.Equal("NO_SUCH_KEY", texts.GetText("NO_SUCH_KEY"));
    }

    [Fact]
    public void SpawnerKeepsAtMostMaxExistCountAlive()
    {
        var spawner = new GameObject("spawner").AddComponent<Spawner>();
        spawner.prefab = new GameObject("mole");
        spawner.maxExistCount = 2;
        GameObject first = spawner.ExcuteImmediately();
        Assert.NotNull(spawner.ExcuteImmediately());
        Assert.Null(spawner.ExcuteImmediately());

        // A destroyed instance still counts against the cap until Check runs, so the spawner stays
        // full until then.
        Object.DestroyImmediate(first);
        Assert.Null(spawner.ExcuteImmediately());
        spawner.Check();
        Assert.NotNull(spawner.ExcuteImmediately());
    }

    [Fact]
    public void LineUtilsFindsTheCrossingOfSegmentsOnly()
    {
        Vector2 p = Vector2.zero;
        Assert.Equal(1, LineUtils.GetIntersection(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0), ref p));
        Assert.Equal(new Vector2(1, 1), p);
        Assert.Equal(0, LineUtils.GetIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(0, 1), new Vector2(2, 1), ref p));
        // The lines y = x and x + y = 4 meet at (2, 2), past the first segment's end at (1, 1), so
        // only a crossing inside both segments counts.
        Assert.Equal(0, LineUtils.GetIntersection(new Vector2(0, 0), new Vector2(1, 1), new Vector2(0, 4), new Vector2(4, 0), ref p));
    }
}
