using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 拡張メソッド
/// </summary>
public static class Extensions
{
    public static void SetAlpha(this Image image, float alpha)
    {
        var color = image.color;
        color.a = alpha;
        image.color = color;
    }

    /// <summary>
    /// Appends two short hops of the target, landing where it stood.
    /// </summary>
    public static Sequence JumpTwice(this Sequence seq, RectTransform target)
    {
        return seq.Append(target.DOLocalJump(target.localPosition, 20f, 2, 0.4f));
    }

    /// <summary>
    /// Appends a tween that adds amount to the target's x and y scale.
    /// </summary>
    public static Sequence ScaleXY(this Sequence seq, RectTransform target, float amount)
    {
        return seq.Append(target.DOScale(new Vector3(amount, amount, 0), 0.3f).SetRelative(true));
    }
}
