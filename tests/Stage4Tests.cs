/*
 * Drives stage 4 through Play's command lists and checks the returned screen text and the scene's
 * objects. Tate and Ken are the runs that earn 盾 and 剑. Boss chains both with a move to view 2 and
 * eight taps, so the fight's first choice is waiting. Each test starts from a new scene,
 * reassigning scene when it replays from the start, and longer runs are built by concatenating
 * these arrays.
 */
using System.Linq;
using Xunit;

public class Stage4Tests
{
    /// <summary>
    /// OnClickSword then four taps: the third tap grants 盾 and the fourth closes that message, so
    /// the scene is idle again.
    /// </summary>
    private static readonly string[] Tate = Play.Taps(4, "OnClickSword");
    /// <summary>
    /// OnClickHelm, option 2, then two taps; Take(3) stops at the tap that grants 剑, leaving the
    /// last tap to close it.
    /// </summary>
    private static readonly string[] Ken = Play.Taps(2, "OnClickHelm", "option 2");
    /// <summary>
    /// 5 + 4 + 9 = 18 commands; the boss starts only on view 2 once both items are held, and the
    /// eight taps run its lines up to the fight's first choice.
    /// </summary>
    private static readonly string[] Boss = Tate.Concat(Ken).Concat(Play.Taps(8, "view 2")).ToArray();
    private static readonly string[] FirstVisit = { "bukiya", "bouguya", "sword", "helm" };
    /// <summary>
    /// Assert.Equal compares order as well, so these arrays must match the order Shown() returns;
    /// the boss-view objects come ahead of the first-visit ones.
    /// </summary>
    private static readonly string[] BothItems = { "seiken", "koyakku", "view3Bukiya", "view3Bouguya", "view3Sword", "view3Helm", "bukiya", "bouguya", "sword", "helm" };

    [Theory]
    [InlineData(0, "bukiyaKao (right): 啥你说盾做的不错？")]
    [InlineData(1, "bukiyaKao (right): 放屁！")]
    [InlineData(2, "bukiyaKao (right): 真是沉默的人啊")]
    public void BukiyaAnswersEachChoiceAndGivesNothing(int option, string reply)
    {
        var scene = Play.Scene(4);
        Assert.Contains("option 2: 沉默", Play.Do(scene, "OnClickBukiya"));
        Assert.Contains("msg: " + reply, Play.Do(scene, "option " + option, "tap"));
        // Whatever was chosen, no item is added and the first-visit view is unchanged.
        Assert.Empty(scene.stageScreenMgr.items);
        Assert.Equal(FirstVisit, scene.Shown());
    }

    [Fact]
    public void SwordGivesTheShieldAfterThreeLines()
    {
        var scene = Play.Scene(4);
        Assert.Contains("swordKao (right): 我与防具屋", Play.Do(scene, "OnClickSword"));
        Assert.Contains("yuushaKao (left): 啊啊", Play.Do(scene, "tap", "tap"));
        Assert.Contains("msg: 获得了盾！\nitems: 盾;", Play.Do(scene, "tap"));
    }

    [Theory]
    [InlineData(0, "bouguyaKao (right): 啥你说这剑很棒！")]
    [InlineData(1, "bouguyaKao (right): 别开玩笑了")]
    [InlineData(2, "bouguyaKao (right): 原来如此")]
    public void BouguyaAnswersEachChoice(int option, string reply)
    {
        var scene = Play.Scene(4);
        Assert.Contains("bouguyaKao (right): 话说最近", Play.Do(scene, "OnClickBouguya"));
        Assert.Contains("option 2: 沉默", Play.Do(scene, "tap"));
        Assert.Contains("msg: " + reply, Play.Do(scene, "option " + option, "tap"));
        Assert.Empty(scene.stageScreenMgr.items);
    }

    [Fact]
    public void HelmBreaksUpRoliconOrGivesTheSword()
    {
        var scene = Play.Scene(4);
        // Option 0 gives a message with no speaker and raises alphaFilter; two more taps reach the
        // WAKARERO end.
        Assert.Contains("msg: 赫姆愤怒的跑出了城。", Play.Do(scene, "OnClickHelm", "option 0"));
        Assert.True(scene.stageScreenMgr.alphaFilter.activeSelf);
        Assert.Contains("end: WAKARERO", Play.Do(scene, "tap", "tap"));

        scene = Play.Scene(4);
        Assert.Contains("kishidanKao (right): 你这家伙", Play.Do(scene, "OnClickHelm", "option 1"));
        // Option 1 fades kishidan fully in, and four taps reach the ROLICON end.
        Assert.Equal(1f, ((Stage4)scene.stage).kishidan.color.a);
        Assert.Contains("end: ROLICON", Play.Do(scene, Play.Taps(4)));

        scene = Play.Scene(4);
        Assert.Contains("msg: 获得了剑！\nitems: 剑;", Play.Do(scene, Ken.Take(3).ToArray()));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void BothItemsInEitherOrderBringTheBossOnView2(bool tateFirst)
    {
        // Either order gives the same shown objects, and seiken stays at alpha 0 until the boss is
        // beaten.
        var scene = Play.Scene(4, tateFirst ? Tate.Concat(Ken).ToArray() : Ken.Concat(Tate).ToArray());
        Assert.Equal(BothItems, scene.Shown());
        Assert.Equal(0f, ((Stage4)scene.stage).seiken.GetComponent<UnityEngine.UI.Image>().color.a);
        Assert.Contains("koyakkuKao (right): 嘿嘿嘿", Play.Do(scene, "view 2"));
    }

    [Fact]
    public void BossIsStartedOnlyOnView2WithBothItemsUntilBeaten()
    {
        var scene = Play.Scene(4, "view 2");
        // With 盾 alone, view 2 brings no message.
        Assert.DoesNotContain("msg:", Play.Do(scene, Tate.Append("view 2").ToArray()));
        // With both items but on view 1, there is still none.
        Assert.DoesNotContain("msg:", Play.Do(scene, Ken.Append("view 1").ToArray()));
        // Reaches view 2 with both items, then takes option 1 at both choices, with three and five
        // taps, up to the last lines; after that, view 2 must not restart the boss.
        Play.Do(scene, Boss.Skip(Tate.Length + Ken.Length).Concat(Play.Taps(3, "option 1")).Concat(Play.Taps(5, "option 1")).ToArray());
        Assert.Contains("msg: yuushaKao (left): 要是心血来潮", Play.Do(scene, "tap"));
        Assert.DoesNotContain("msg:", Play.Do(scene, "tap", "view 2"));
    }

    [Fact]
    public void BossFightEndsByWhatDefendsAndAttacks()
    {
        var scene = Play.Scene(4, Boss);
        Assert.Equal(new[] { "seiken", "koyakku", "view3Bukiya", "view3Bouguya", "view3Sword", "view3Helm" }, scene.Shown());
        // Option 0 at the first choice starts sentouBGM, and one tap ends as SWORD_TATE.
        Assert.Contains("bgm: sentouBGM", Play.Do(scene, "option 0"));
        Assert.Contains("end: SWORD_TATE", Play.Do(scene, "tap"));

        scene = Play.Scene(4, Boss);
        // Unlike the WAKARERO branch, option 1 leaves alphaFilter off; three taps then bring a
        // second choice.
        Assert.Contains("yuushaKao (left): 哦，防御成功了。", Play.Do(scene, "option 1"));
        Assert.False(scene.stageScreenMgr.alphaFilter.activeSelf);
        Assert.Contains("option 1: 用索德的盾攻击", Play.Do(scene, "tap", "tap", "tap"));
        // Option 0 at the second choice swaps the Slash image to the sprite named slashes2 before
        // the HELM_KEN end.
        Assert.Contains("koyakkuKao (right): 你这把剑的攻击力", Play.Do(scene, "option 0"));
        Assert.Equal("slashes2", ((Stage4)scene.stage).koyakku.transform.Find("Slash").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Contains("end: HELM_KEN", Play.Do(scene, "tap"));

        // Option 1 at both choices beats the boss: the next message clears held and bgm, hides
        // koyakku and shows seiken, and one more tap starts kaiketuBGM.
        scene = Play.Scene(4, Boss.Concat(Play.Taps(3, "option 1")).ToArray());
        Assert.Contains("koyakkuKao (right): 呜哇", Play.Do(scene, "option 1", "tap"));
        Assert.Contains("msg: 格雅库被打败了！\nitems: 盾, 剑; held: \nbgm: \n", Play.Do(scene, "tap"));
        Assert.DoesNotContain("koyakku", scene.Shown());
        Assert.Equal(1f, ((Stage4)scene.stage).seiken.GetComponent<UnityEngine.UI.Image>().color.a);
        Assert.Contains("bgm: kaiketuBGM", Play.Do(scene, "tap"));
    }

    [Theory]
    [InlineData("SWORD_TATE", "option 0", "tap")]
    [InlineData("ROLICON", "tap", "tap", "tap", "tap")]
    public void RetryShowsTheStageAsOnTheFirstVisit(string end, params string[] toEnd)
    {
        // params lets each InlineData carry its own run to the end; ROLICON needs only 盾 before
        // the helm's option 1.
        var scene = Play.Scene(4, end == "ROLICON" ? Tate.Concat(new[] { "OnClickHelm", "option 1" }).ToArray() : Boss);
        Assert.Contains("end: " + end, Play.Do(scene, toEnd));
        var stage = (Stage4)scene.stage;
        // Retry must undo all the run touched: items, kishidan's visibility and alpha, and
        // koyakku's scale and alpha, and the sword's dialogue must play again.
        Assert.Contains("view 0; shown: bukiya bouguya sword helm", Play.Do(scene, "retry"));
        Assert.Empty(scene.stageScreenMgr.items);
        Assert.False(stage.kishidan.gameObject.activeSelf);
        Assert.Equal(0f, stage.kishidan.color.a);
        Assert.Equal((1f, 1f), (stage.koyakku.transform.localScale.x, stage.koyakku.transform.localScale.y));
        Assert.Equal(1f, stage.koyakku.GetComponent<UnityEngine.UI.Image>().color.a);
        Assert.Contains("swordKao (right): 我与防具屋", Play.Do(scene, "OnClickSword"));
    }

    [Fact]
    public void SecondClickGrantsNothing()
    {
        // The second click lands while the first dialogue runs; after a full Tate and Ken as well,
        // each item appears only once, and the helm, once its item is given, shows no message.
        var scene = Play.Scene(4, "OnClickSword", "OnClickSword");
        Play.Do(scene, Play.Taps(4).Concat(Tate).Concat(Ken).ToArray());
        Assert.Equal(new[] { "盾", "剑" }, scene.stageScreenMgr.items.Select(item => item.itemName));
        Assert.DoesNotContain("msg:", Play.Do(scene, "OnClickHelm"));
    }
}
