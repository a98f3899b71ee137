/*
 * Runs stage four as a set of click handlers, each of which passes a dialogue coroutine to Novel.
 * Clicking sword and helm can each award one item, setting tateMoratta and kenMoratta. Once both
 * flags are set, KenAndTateCheck reveals the seiken, koyakku and view3 objects and sets
 * koyakkuSyutsugen. After that, OnView with index 2 starts the KoyakkuToujou battle, whose choices
 * lead to one of two ends or to the win that sets koyakkuTaoshita. The helm choices can also end
 * the run through BlackoutGameOver, and OnEnable resets all of this state, so re-enabling the
 * component replays the stage from its start.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステージ４
/// </summary>
public class Stage4 : Stage
{
    /// <summary>
    /// Item awarded by ClickSword; receiving it sets tateMoratta.
    /// </summary>
    public ItemDef tateDef;
    /// <summary>
    /// Item awarded only by the third helm choice in ClickHelm; receiving it sets kenMoratta.
    /// </summary>
    public ItemDef kenDef;

    /// <summary>
    /// 聖剣！
    /// </summary>
    public GameObject seiken;

    /// <summary>
    /// 騎士団
    /// </summary>
    public Image kishidan;

    /// <summary>
    /// 村会長
    /// </summary>
    public GameObject koyakku;

    /// <summary>
    /// 武器屋のビュー画像
    /// </summary>
    public GameObject view3Bukiya;

    /// <summary>
    /// 防具屋のビュー画像
    /// </summary>
    public GameObject view3Bouguya;

    /// <summary>
    /// ソード
    /// </summary>
    public GameObject view3Sword;

    /// <summary>
    /// ヘルム
    /// </summary>
    public GameObject view3Helm;

    /// <summary>
    /// 武器屋のおやじ
    /// </summary>
    public GameObject bukiya;

    /// <summary>
    /// 防具屋のおやじ
    /// </summary>
    public GameObject bouguya;

    /// <summary>
    /// ソード
    /// </summary>
    public GameObject sword;

    /// <summary>
    /// ヘルム
    /// </summary>
    public GameObject helm;

    /// <summary>
    /// 盾入手済み
    /// </summary>
    private bool tateMoratta;

    /// <summary>
    /// Set once the helm's item has been received; together with tateMoratta it gates
    /// KenAndTateCheck, and it makes later helm clicks end at once.
    /// </summary>
    private bool kenMoratta;
    /// <summary>
    /// Set only by KenAndTateCheck when both items are held; OnView requires it before starting the
    /// battle.
    /// </summary>
    private bool koyakkuSyutsugen;

    /// <summary>
    /// 村会長倒した？
    /// </summary>
    private bool koyakkuTaoshita;

    /// <summary>
    /// Null until the first OnEnable records koyakku's x scale; every later enable writes that
    /// value back to x and y, undoing the scale tweens KoyakkuToujou applies to koyakku.
    /// </summary>
    private float? originalKoyakkuScale;

    /// <summary>
    /// Face sprites handed to Msg for each speaker; narration lines pass a null face with
    /// FaceType.None instead.
    /// </summary>
    public Sprite yuushaKao;
    public Sprite bukiyaKao;
    public Sprite swordKao;
    public Sprite bouguyaKao;
    public Sprite helmKao;
    public Sprite koyakkuKao;
    public Sprite kishidanKao;

    /// <summary>
    /// Sprites passed to Anim together with koyakku's Slash child image in both attack branches.
    /// </summary>
    public Sprite[] slashes;

    /// <summary>
    /// Puts the stage back to its opening state: all four flags false, the knights image hidden and
    /// transparent, the battle and view3 objects hidden, and the four shop characters shown again,
    /// since KoyakkuToujou hides them.
    /// </summary>
    private void OnEnable()
    {
        tateMoratta       = false;
        kenMoratta        = false;
        koyakkuTaoshita   = false;
        koyakkuSyutsugen  = false;
        kishidan.gameObject.SetActive(false);
        kishidan.SetAlpha(0);
        seiken.SetActive(false);
        koyakku.SetActive(false);
        view3Bukiya.SetActive(false);
        view3Bouguya.SetActive(false);
        view3Sword.SetActive(false);
        view3Helm.SetActive(false);
        bukiya.SetActive(true);
        bouguya.SetActive(true);
        sword.SetActive(true);
        helm.SetActive(true);
        // Only the first enable reads the scale. The koyakku image's alpha is reset to 1 and
        // seiken's to 0 below because the winning branch fades them the other way.
        if (!originalKoyakkuScale.HasValue)
        {
            originalKoyakkuScale = koyakku.GetComponent<RectTransform>().localScale.x;
        }
        else
        {
            koyakku.GetComponent<RectTransform>().localScale = new Vector2(originalKoyakkuScale.Value,originalKoyakkuScale.Value);
        }
        koyakku.GetComponent<Image>().SetAlpha(1);
        seiken.SetActive(false);
        seiken.GetComponent<Image>().SetAlpha(0);
    }

    #region 武器屋

    /// <summary>
    /// Three-way reaction to the player's answer; no choice changes any flag, so it can be replayed
    /// freely. The first two choices make bukiya jump twice and play manukeSE before the reply,
    /// while silence gets only a line.
    /// </summary>
    private IEnumerator ClickBukiya()
    {
        yield return Msg("话说最近我的儿子热衷于做盾牌，你对这怎么看？", bukiyaKao, NewNovelScreenMgr.FaceType.Right, false);
        yield return Options(new string[] { "夸奖", "谩骂", "沉默" });
        if (selectedOptionIndex == 0)
        {
            yield return Msg("这盾做的不错啊。", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Seq(DOTween.Sequence().JumpTwice(bukiya.GetComponent<RectTransform>()));
            App.instance.PlaySE(App.instance.manukeSE);
            yield return Msg("啥你说盾做的不错？我儿子可是要成为厉害的武器店老板的！一直做盾成何体统！", bukiyaKao, NewNovelScreenMgr.FaceType.Right, true);
            yield break;
        }
        if (selectedOptionIndex == 1)
        {
            yield return Msg("做的真差劲啊。", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Seq(DOTween.Sequence().JumpTwice(bukiya.GetComponent<RectTransform>()));
            App.instance.PlaySE(App.instance.manukeSE);
            yield return Msg("放屁！这是我家孩子做的！就算是屎也肯定是最棒的！", bukiyaKao, NewNovelScreenMgr.FaceType.Right, true);
            yield break;
        }
        if (selectedOptionIndex == 2)
        {
            yield return Msg("...", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("真是沉默的人啊，看样子一定不受女孩子欢迎。", bukiyaKao, NewNovelScreenMgr.FaceType.Right, true);
            yield break;
        }
    }

    public void OnClickBukiya()
    {
        Novel(ClickBukiya());
    }

    #endregion


    #region ソード

    /// <summary>
    /// Gives tateDef once; after tateMoratta is set, later clicks end at once with no dialogue.
    /// </summary>
    private IEnumerator ClickSword()
    {
        if (tateMoratta)
        {
            yield break;
        }
        yield return Msg("我与防具屋的赫姆酱为了让双方父母认同我们，所以一起做了装备。", swordKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("真想有一天做出让勇者大人使着舒心的装备啊。如果可以的话你能收下我做的盾牌吗？", swordKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("啊啊，一定有一天能用你做的装备打倒魔王的。", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return GetItem(tateDef);
        // The flag is set before KenAndTateCheck so that, if the helm's item came first, this call
        // finds both flags true and opens the battle setup.
        tateMoratta = true;
        KenAndTateCheck();
    }

    public void OnClickSword()
    {
        Novel(ClickSword());
    }

    #endregion

    #region 防具屋

    /// <summary>
    /// Same three-way structure as ClickBukiya with bouguya jumping, written as an else-if chain;
    /// none of the answers sets a flag.
    /// </summary>
    private IEnumerator ClickBouguya()
    {
        yield return Msg("话说最近我亲爱的女儿赫姆受隔壁武器店的儿子索德的影响开始做剑了...", bouguyaKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("这可不是玩笑哦，你也这么觉得吧？", bouguyaKao, NewNovelScreenMgr.FaceType.Right, false);
        yield return Options(new string[] { "夸奖", "谩骂", "沉默" });
        if (selectedOptionIndex == 0)
        {
            yield return Msg("这不是把很棒的剑吗。", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Seq(DOTween.Sequence().JumpTwice(bouguya.GetComponent<RectTransform>()));
            App.instance.PlaySE(App.instance.manukeSE);
            yield return Msg("啥你说这剑很棒！我女儿可是要成为厉害的防具店老板的！一直做剑成何体统！", bouguyaKao, NewNovelScreenMgr.FaceType.Right, true);
        }
        else if (selectedOptionIndex == 1)
        {
            yield return Msg("做的真差劲啊。", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Seq(DOTween.Sequence().JumpTwice(bouguya.GetComponent<RectTransform>()));
            App.instance.PlaySE(App.instance.manukeSE);
            yield return Msg("别开玩笑了，别小瞧我家女儿的可爱程度！", bouguyaKao, NewNovelScreenMgr.FaceType.Right, true);
        }
        else if (selectedOptionIndex == 2)
        {
            yield return Msg("...", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("原来如此...看来你是个值得信任的人呢。你这眼神，肯定也是因我女儿的可爱所以一见钟情了吧？", bouguyaKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("但即使你是勇者我也不会把女儿嫁给你。但是如果能让她和武器店那家的儿子分手的话，我倒是可以考虑一下。", bouguyaKao, NewNovelScreenMgr.FaceType.Right, true);
        }
    }

    public void OnClickBouguya()
    {
        Novel(ClickBouguya());
    }

    #endregion

    #region おそろい

    /// <summary>
    /// Narration passed to BlackoutGameOver for the WAKARERO end.
    /// </summary>
    private IEnumerator GameOverWakarero()
    {
        yield return Msg("赫姆愤怒的跑出了城。", null, NewNovelScreenMgr.FaceType.None, true);
        yield return Msg("随后那里潜伏的魔王的刺客怪物伤到了可怜的她。", null, NewNovelScreenMgr.FaceType.None, true);
    }

    private IEnumerator GameOverRorikon()
    {
        yield return Msg("勇者被误会成萝莉控，结果遗臭万年，丧失了人们的信赖、", null, NewNovelScreenMgr.FaceType.None, true);
        yield return Msg("最终，他真的成为了萝莉控报复社会。", null, NewNovelScreenMgr.FaceType.None, true);
    }

    /// <summary>
    /// Once kenMoratta is set, clicks are ignored. Choices 0 and 1 both end the run through
    /// BlackoutGameOver, with WAKARERO and ROLICON; only choice 2 awards kenDef.
    /// </summary>
    private IEnumerator ClickHelm()
    {
        if (kenMoratta)
        {
            yield break;
        }
        yield return Msg("勇者大人，难不成是来看我做的剑的？", helmKao, NewNovelScreenMgr.FaceType.Right, false);
        yield return Options(new string[] { "你和索德分手吧", "不考虑和我交往吗", "是的，这把剑不错。\r\n一定有一天你们会被双亲认同的" });
        // The prompt before Options was shown with false as its last argument, as every Msg
        // followed directly by Options is in these stages; the panel is hidden here before the
        // chosen branch plays.
        HideMsgPanel();
        if (selectedOptionIndex == 0)
        {
            yield return BlackoutGameOver(stageScreenMgr, Ends.EndType.WAKARERO, GameOverWakarero());
            yield break;
        }
        if (selectedOptionIndex == 1)
        {
            // The knights image is activated while still at alpha 0 from OnEnable, then faded to
            // fully opaque over one second before the accusation.
            kishidan.gameObject.SetActive(true);
            yield return Seq(DOTween.Sequence().Append(kishidan.DOFade(1f, 1f)));
            yield return Msg("你这家伙在做什么！萝莉控去死吧！", kishidanKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("不，不是这样的！我本身并不想说这个,但是脑子居然控制不住嘴...！", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return BlackoutGameOver(stageScreenMgr, Ends.EndType.ROLICON, GameOverRorikon());
            yield break;
        }
        if (selectedOptionIndex == 2)
        {
            yield return Msg("非常感谢你，勇者大人！如果可以的话就收下这把剑吧！！", helmKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return GetItem(kenDef);
            kenMoratta = true;
            KenAndTateCheck();
            yield break;
        }
    }

    /// <summary>
    /// Returns at once until both items are held, so both award paths can call it and only the
    /// second one acts; that call reveals seiken, koyakku and the view3 images and sets
    /// koyakkuSyutsugen.
    /// </summary>
    private void KenAndTateCheck()
    {
        if (!kenMoratta || !tateMoratta)
        {
            return;
        }
        seiken.SetActive(true);
        koyakku.SetActive(true);
        view3Bukiya.SetActive(true);
        view3Bouguya.SetActive(true);
        view3Sword.SetActive(true);
        view3Helm.SetActive(true);
        koyakkuSyutsugen = true;
    }

    public void OnClickHelm()
    {
        Novel(ClickHelm());
    }

    #endregion

    /// <summary>
    /// Battle scene started from OnView. It hides the four shop characters, switches to sentouBGM
    /// and plays koyakku's threats, then offers two defences: the shield leads to the SWORD_TATE
    /// end, the sword to an attack choice where the sword gives the HELM_KEN end and the shield
    /// defeats koyakku.
    /// </summary>
    private IEnumerator KoyakkuToujou()
    {
        bukiya.SetActive(false);
        bouguya.SetActive(false);
        sword.SetActive(false);
        helm.SetActive(false);
        App.instance.PlayBGM(App.instance.sentouBGM);
        var koyakkuT = koyakku.GetComponent<RectTransform>();
        yield return new WaitForSeconds(0.1f);
        var seq = DOTween.Sequence().JumpTwice(koyakkuT);
        yield return Seq(seq);
        yield return Msg("嘿嘿嘿！！总算让我找到你了！！勇者！！", koyakkuKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("魔王城临近村会的会长——格雅库大人我，就要带着勇者你的脑袋去和魔王请功咯！！", koyakkuKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return new WaitForSeconds(0.1f);
        yield return Msg("怎么办啊...就算是勇者大人，一个装备也没有的情况下根本不可能战胜那个怪物啊！", helmKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("爸爸快点拿装备过来啊！！", helmKao, NewNovelScreenMgr.FaceType.Left, true);
        yield return Msg("但是...我绝对不想把我的防具和混蛋武器店老板的剑放在一块。", bouguyaKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("我也是这样想的，很抱歉。", bukiyaKao, NewNovelScreenMgr.FaceType.Right, true);
        yield return Msg("现在还是说这种话的时候吗！！", swordKao, NewNovelScreenMgr.FaceType.Left, true);
        seq = DOTween.Sequence().JumpTwice(koyakkuT);
        yield return Seq(seq);
        yield return Msg("现在就是到你遭报应的时候啦！！！勇者！！", koyakkuKao, NewNovelScreenMgr.FaceType.Right, true);
        // koyakku gets ScaleXY with 0.05 before the attack; the sword-defence branch later applies
        // -0.05, and OnEnable restores the recorded scale in any case.
        seq = DOTween.Sequence().ScaleXY(koyakkuT, 0.05f);
        yield return Seq(seq);
        yield return Msg("怪物攻过来了！！", null, NewNovelScreenMgr.FaceType.None, false);
        yield return Options(new string[] { "用索德的盾防御", "用赫姆的剑防御" });
        HideMsgPanel();
        if (selectedOptionIndex == 0)
        {
            App.instance.PlaySE(App.instance.naguruSE);
            seq = DOTween.Sequence();
            // Shakes this stage's own RectTransform for 1 second with strength 30, vibrato 10 and
            // randomness 90, without snapping and fading out.
            seq.Append(GetComponent<RectTransform>().DOShakePosition(1f, 30f, 10, 90f, false, true));
            yield return Seq(seq);
            yield return Msg("果真这个盾还是不行啊...", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return stageScreenMgr.GoToEnd(Ends.EndType.SWORD_TATE, true);
            yield break;
        }
        if (selectedOptionIndex == 1)
        {
            seq = DOTween.Sequence().ScaleXY(koyakkuT, -0.05f);
            yield return Seq(seq);
            App.instance.PlaySE(App.instance.kengaOretatokiSE);
            // White flash on the shared alphaFilter: starting from white at alpha 0, it fades in
            // over 0.25 s, holds 0.5 s and fades out over 1 s, 1.75 s in all, after which the
            // object is hidden again.
            var filterImage = stageScreenMgr.alphaFilter.GetComponent<Image>();
            filterImage.gameObject.SetActive(true);
            filterImage.color = new Color32(255, 255, 255, 0);
            seq = DOTween.Sequence();
            seq.Append(filterImage.DOFade(1,0.25f));
            seq.AppendInterval(0.5f);
            seq.Append(filterImage.DOFade(0,1f));
            yield return Seq(seq);
            filterImage.gameObject.SetActive(false);
            yield return Msg("哦，防御成功了。", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
            yield return Msg("什，什么！！！这把剑居然这么结实！？", koyakkuKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return Msg("简直就像是结合了防具屋技术的精髓制作的【盾剑】一般！？", koyakkuKao, NewNovelScreenMgr.FaceType.Right, true);
            yield return new WaitForSeconds(0.25f);
            yield return Msg("来吧，接下来是我攻击的回合！", yuushaKao, NewNovelScreenMgr.FaceType.Left, false);
            yield return Options(new string[] { "用赫姆的剑攻击", "用索德的盾攻击" });
            HideMsgPanel();
            if (selectedOptionIndex == 0)
            {
                yield return new WaitForSeconds(0.2f);
                App.instance.PlaySE(App.instance.kendeKiruSE);
                // Find returns null if koyakku has no child named Slash, and GetComponent would
                // then throw; the child is shown only while Anim runs.
                var slash = koyakku.transform.Find("Slash").GetComponent<Image>();
                slash.gameObject.SetActive(true);
                yield return Anim(slash, slashes, 0.02f);
                slash.gameObject.SetActive(false);
                yield return new WaitForSeconds(0.5f);
                yield return Msg("你这把剑的攻击力是什么鬼啊！仿佛锋利度为0一般！！", koyakkuKao, NewNovelScreenMgr.FaceType.Right, true);
                yield return stageScreenMgr.GoToEnd(Ends.EndType.HELM_KEN, true);
                yield break;
            }
            if (selectedOptionIndex == 1)
            {
                yield return Msg("吃我这招吧！", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
                yield return new WaitForSeconds(0.3f);
                App.instance.PlaySE(App.instance.kendeKiruSE);
                var slash = koyakku.transform.Find("Slash").GetComponent<Image>();
                slash.gameObject.SetActive(true);
                yield return Anim(slash, slashes, 0.02f);
                slash.gameObject.SetActive(false);
                seq = DOTween.Sequence();
                // Punches koyakku's scale by 0.05 on x and y over 0.5 s with vibrato 10 and
                // elasticity 1; z is left unchanged.
                seq.Append(koyakkuT.DOPunchScale(new Vector3(0.05f, 0.05f, 0f), 0.5f, 10, 1f).SetRelative(true));
                yield return Seq(seq);
                yield return Msg("呜哇——！！明明是盾牌却这么锋利！拿着的时候难道不危险吗！", koyakkuKao, NewNovelScreenMgr.FaceType.Right, true);
                var koyakkuImage = koyakku.GetComponent<Image>();
                seiken.SetActive(true);
                // Join runs both fades at once: koyakku fades to 0 while seiken fades to 1, both
                // over one second, and only then is koyakku deactivated.
                yield return Seq(DOTween.Sequence().Append(koyakkuImage.DOFade(0f, 1f)).Join(seiken.GetComponent<Image>().DOFade(1f, 1f)));
                koyakku.SetActive(false);
                App.instance.StopBGM();
                App.instance.PlaySE(App.instance.taositaSE);
                yield return Msg("格雅库被打败了！", null, NewNovelScreenMgr.FaceType.None, true);
                yield return new WaitForSeconds(0.6f);
                App.instance.PlayBGM(App.instance.kaiketuBGM);
                yield return new WaitForSeconds(0.5f);
                yield return Msg("勇者大人，真的很感谢您！！", swordKao, NewNovelScreenMgr.FaceType.Right, true);
                yield return Msg("看到勇者大人战斗的样子，我的爸爸和赫姆的爸爸的想法似乎改变了呢。", swordKao, NewNovelScreenMgr.FaceType.Right, true);
                yield return Msg("今后两家店就能合二为一啦，客人们也会方便很多呢。勇者大人也要再来光临哦！", helmKao, NewNovelScreenMgr.FaceType.Right, true);
                yield return new WaitForSeconds(0.2f);
                yield return Msg("要是心血来潮的话肯定会的...", yuushaKao, NewNovelScreenMgr.FaceType.Left, true);
                // Only this branch sets koyakkuTaoshita, which is what keeps OnView from starting
                // the battle again.
                koyakkuTaoshita = true;
                yield break;
            }
        }
    }

    /// <summary>
    /// Starts the battle only for view index 2, only after both items were received and only while
    /// koyakku is not yet defeated.
    /// </summary>
    public override void OnView(int index)
    {

        if (index != 2)
        {
            return;
        }
        if (!koyakkuSyutsugen)
        {
            return;
        }
        if (koyakkuTaoshita)
        {
            return;
        }
        Novel(KoyakkuToujou());
    }


}
