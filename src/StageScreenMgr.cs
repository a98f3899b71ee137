using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ステージ画面
/// </summary>
public class StageScreenMgr : MonoBehaviour
{
    public Stage stage;

    /// <summary>
    /// 全画面のフィルター（使わない間は非表示）
    /// </summary>
    public GameObject alphaFilter;

    public GameObject[] views;
    public GameObject endScreen;
    public Text endText;
    public GameObject clearScreen;

    /// <summary>
    /// 手に入れたアイテム
    /// </summary>
    public List<ItemDef> items = new List<ItemDef>();

    /// <summary>
    /// 誰かに渡すために持っているアイテム
    /// </summary>
    public ItemDef heldItem;

    public void ChangeView(int index)
    {
        for (var i = 0; i < views.Length; i++)
        {
            views[i].SetActive(i == index);
        }
        stage.OnView(index);
    }

    /// <summary>
    /// True when the held item has that name; with remove, it then leaves the inventory.
    /// </summary>
    public bool UseItem(string itemName, bool remove)
    {
        if (heldItem == null || heldItem.itemName != itemName)
        {
            return false;
        }
        if (remove)
        {
            items.Remove(heldItem);
            heldItem = null;
        }
        return true;
    }

    /// <summary>
    /// Fades the screen to black with the alphaFilter.
    /// </summary>
    public IEnumerator Blackout()
    {
        var filterImage = alphaFilter.GetComponent<Image>();
        alphaFilter.SetActive(true);
        filterImage.color = new Color(0, 0, 0, 0);
        yield return DOTween.Sequence().Append(filterImage.DOFade(1f, 1f)).WaitForCompletion();
    }

    public IEnumerator GoToEnd(Ends.EndType endType, bool fade)
    {
        if (fade)
        {
            yield return Blackout();
        }
        endText.text = endType.ToString();
        endScreen.SetActive(true);
    }

    public void StageClear()
    {
        clearScreen.SetActive(true);
    }

    /// <summary>
    /// The end screen's retry: the stage is enabled anew, so its OnEnable resets it, back on view 0.
    /// </summary>
    public void OnClickRetry()
    {
        endScreen.SetActive(false);
        alphaFilter.SetActive(false);
        items.Clear();
        heldItem = null;
        stage.gameObject.SetActive(false);
        stage.gameObject.SetActive(true);
        ChangeView(0);
    }
}
