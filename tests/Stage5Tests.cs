/*
 * Plays stage 5 as command lists and checks the screen text. Quest is the elf chief's talk
 * answered with option 0. Pantsu adds the dark elf chief's talk answered with option 1 until 内裤 is
 * granted and the dialogue closes. Later tests resume from these runs.
 */
using System.Linq;
using Xunit;

public class Stage5Tests
{
    /// <summary>
    /// OnClickElfOsa, four taps to the two-option question, option 0, then one tap to close: seven
    /// commands.
    /// </summary>
    private static readonly string[] Quest = Play.Taps(1, Play.Taps(4, "OnClickElfOsa").Append("option 0").ToArray());
    /// <summary>
    /// Adds 3 + 8 commands; SkipLast(4) stops one tap before the 内裤 message, and the full run ends
    /// idle.
    /// </summary>
    private static readonly string[] Pantsu = Quest.Concat(Play.Taps(2, "OnClickDaElfOsa")).Concat(Play.Taps(7, "option 1")).ToArray();

    [Theory]
    [InlineData("OnClickElf1", "elfKao", "这里是精灵的村落。")]
    [InlineData("OnClickElf2", "elfKao", "我们的村长似乎")]
    [InlineData("OnClickElf3", "elfKao", "据传言说", "・・・嘿嘿骗你的")]
    [InlineData("OnClickDaElf1", "daElfKao", "这里是暗精灵的村落。")]
    [InlineData("OnClickDaElf2", "daElfKao", "我们村的村长", "果真和胸部")]
    [InlineData("OnClickDaElf3", "daElfKao", "有传言说", "你是勇者吗")]
    public void VillagersSpeakTheirLines(string handler, string kao, params string[] lines)
    {
        var scene = Play.Scene(5);
        var screen = Play.Do(scene, handler);
        foreach (var line in lines)
        {
            Assert.Contains("msg: " + kao + " (right): " + line, screen);
            screen = Play.Do(scene, "tap");
        }
        Assert.DoesNotContain("msg:", screen);
    }

    [Fact]
    public void ElfChiefAsksUntilYesThenAcceptsTheQuest()
    {
        var scene = Play.Scene(5);
        Assert.Contains("elfOsaKao (right): 怎么，你在寻找圣剑吗？", Play.Do(scene, "OnClickElfOsa"));
        Assert.Contains("比如，像是和她要内裤这种骚扰啥的...\noption 0: 是\noption 1: 否\n", Play.Do(scene, Play.Taps(4)));
        // Option 1 (否) repeats the same question, so only option 0 moves on.
        Assert.Contains("比如，像是和她要内裤这种骚扰啥的...\noption 0: 是\noption 1: 否\n", Play.Do(scene, "option 1"));
        Assert.Contains("elfOsaKao (right): 你也是蛮腹黑的嘛", Play.Do(scene, "option 0"));
        // Once the question is answered, a new click on the elf chief shows nothing, and the dark
        // elf chief now offers the request.
        Assert.DoesNotContain("msg:", Play.Do(scene, "tap", "OnClickElfOsa"));
        Assert.Contains("option 0: 请给我内裤", Play.Do(scene, Play.Taps(2, "OnClickDaElfOsa")));
    }

    [Fact]
    public void DarkElfChiefHintsThenEndsOrGivesThePantsu()
    {
        var scene = Play.Scene(5);
        // Without Quest, the dark elf chief gives one more line and closes after two taps.
        Assert.Contains("daElfOsaKao (right): 说起来", Play.Do(scene, "OnClickDaElfOsa", "tap"));
        Assert.DoesNotContain("msg:", Play.Do(scene, "tap"));

        scene = Play.Scene(5, Quest.Concat(Play.Taps(2, "OnClickDaElfOsa")).ToArray());
        // With Quest, option 0 leads to a message with no speaker and then the DARK_ELF end.
        Assert.Contains("msg: 之后，勇者就在暗精灵村", Play.Do(scene, "option 0", "tap", "tap"));
        Assert.Contains("end: DARK_ELF", Play.Do(scene, "tap"));

        scene = Play.Scene(5, Pantsu.SkipLast(4).ToArray());
        Assert.Contains("msg: 获得了内裤！\nitems: 内裤;", Play.Do(scene, "tap"));
        Assert.Contains("daElfOsaKao (right): 只要把这个交给她", Play.Do(scene, "tap", "tap"));
        // After the gift, the dark elf chief is silent and 内裤 is held only once.
        Assert.DoesNotContain("msg:", Play.Do(scene, "tap", "OnClickDaElfOsa"));
        Assert.Single(scene.stageScreenMgr.items);
    }

    [Fact]
    public void PantsuDroppedOnTheElfChiefClearsTheStage()
    {
        var scene = Play.Scene(5, Pantsu.Append("hold 内裤").ToArray());
        // Dropping a held 内裤 on the elf chief takes it out of both items and held at once.
        Assert.Contains("elfOsaKao (right): 呜哦！？\nitems: ; held: \n", Play.Do(scene, "OnDropElfOsa"));
        Assert.Contains("这个内裤我会严加保管的", Play.Do(scene, "tap", "tap"));
        Assert.Contains("stage clear", Play.Do(scene, "tap"));
    }

    [Fact]
    public void DropWithNothingOrAnotherItemHeldDoesNothing()
    {
        var scene = Play.Scene(5, Pantsu);
        Assert.DoesNotContain("msg:", Play.Do(scene, "OnDropElfOsa"));
        // 剑 is added straight to the list so that a second item can be held; dropping it changes
        // nothing.
        scene.stageScreenMgr.items.Add(new ItemDef { itemName = "剑" });
        var screen = Play.Do(scene, "hold 剑", "OnDropElfOsa");
        Assert.Contains("items: 内裤, 剑; held: 剑\n", screen);
        Assert.DoesNotContain("msg:", screen);
    }

    [Fact]
    public void RetryStartsTheQuestOver()
    {
        var scene = Play.Scene(5, Quest.Concat(Play.Taps(2, "OnClickDaElfOsa")).ToArray());
        Assert.Contains("end: DARK_ELF", Play.Do(scene, Play.Taps(3, "option 0")));
        // After retry the dark elf chief gives the line from before Quest, and the elf chief asks
        // again from the start.
        Play.Do(scene, "retry", "OnClickDaElfOsa", "tap");
        Assert.DoesNotContain("msg:", Play.Do(scene, "tap"));
        Assert.Contains("elfOsaKao (right): 怎么", Play.Do(scene, "OnClickElfOsa"));
    }

    [Fact]
    public void TapsAndChoicesThatNothingWaitsForDoNothing()
    {
        var scene = Play.Scene(5);
        // A tap or option with nothing waiting, or an option during a plain line, has no effect.
        Assert.DoesNotContain("msg:", Play.Do(scene, "tap", "option 0"));
        Assert.Contains("怎么，你在寻找圣剑吗？", Play.Do(scene, "OnClickElfOsa", "option 0"));
        var choice = Play.Do(scene, Play.Taps(4));
        // At the two-option question, a tap and option 2 leave the screen unchanged, while option
        // 3 and OnEnable come back as unknown commands.
        Assert.Equal(choice, Play.Do(scene, "tap", "option 2"));
        Assert.Equal("not a command here: option 3", scene.Do("option 3"));
        Assert.Equal("not a command here: OnEnable", scene.Do("OnEnable"));
    }
}
