using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステージの基底（会話の進め方）
/// </summary>
public abstract class Stage : MonoBehaviour
{
    public StageScreenMgr stageScreenMgr;
    public NewNovelScreenMgr novelScreenMgr;

    /// <summary>
    /// 最後に選ばれた選択肢
    /// </summary>
    public int selectedOptionIndex;

    /// <summary>
    /// 会話中
    /// </summary>
    private bool kaiwaChuu;

    /// <summary>
    /// Called by the stage screen when the player switches to view index.
    /// </summary>
    public virtual void OnView(int index)
    {
    }

    /// <summary>
    /// Runs a conversation; while one runs, it holds the screen and a further call is ignored.
    /// </summary>
    protected void Novel(IEnumerator novel)
    {
        if (kaiwaChuu)
        {
            return;
        }
        StartCoroutine(Kaiwa(novel));
    }

    private IEnumerator Kaiwa(IEnumerator novel)
    {
        kaiwaChuu = true;
        yield return novel;
        kaiwaChuu = false;
    }

    /// <summary>
    /// With waitTap, waits for the player's tap and hides the panel; without, leaves it open for
    /// the Options that follow.
    /// </summary>
    protected IEnumerator Msg(string text, Sprite face, NewNovelScreenMgr.FaceType faceType, bool waitTap)
    {
        novelScreenMgr.ShowMsg(text, face, faceType);
        if (!waitTap)
        {
            yield break;
        }
        yield return novelScreenMgr.WaitTap();
        novelScreenMgr.HideMsgPanel();
    }

    protected IEnumerator Options(string[] options)
    {
        yield return novelScreenMgr.Options(options);
        selectedOptionIndex = novelScreenMgr.selectedIndex;
    }

    protected void HideMsgPanel()
    {
        novelScreenMgr.HideMsgPanel();
    }

    protected void MsgNovel(string text, Sprite face, NewNovelScreenMgr.FaceType faceType)
    {
        MsgNovel(face, faceType, new[] { text });
    }

    protected void MsgNovel(Sprite face, NewNovelScreenMgr.FaceType faceType, string[] lines)
    {
        Novel(Lines(face, faceType, lines));
    }

    private IEnumerator Lines(Sprite face, NewNovelScreenMgr.FaceType faceType, string[] lines)
    {
        foreach (var line in lines)
        {
            yield return Msg(line, face, faceType, true);
        }
    }

    protected IEnumerator Seq(Sequence seq)
    {
        return seq.WaitForCompletion();
    }

    /// <summary>
    /// Shows each sprite on the image for that many seconds.
    /// </summary>
    protected IEnumerator Anim(Image image, Sprite[] sprites, float seconds)
    {
        foreach (var sprite in sprites)
        {
            image.sprite = sprite;
            yield return new WaitForSeconds(seconds);
        }
    }

    protected IEnumerator GetItem(ItemDef item)
    {
        stageScreenMgr.items.Add(item);
        yield return Msg("获得了" + item.itemName + "！", null, NewNovelScreenMgr.FaceType.None, true);
    }

    /// <summary>
    /// Fades to black, plays the narration over it, then goes to the end with no second fade.
    /// </summary>
    protected IEnumerator BlackoutGameOver(StageScreenMgr screen, Ends.EndType endType, IEnumerator narration)
    {
        yield return screen.Blackout();
        yield return narration;
        yield return screen.GoToEnd(endType, false);
    }
}
