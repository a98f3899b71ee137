using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ノベル画面
/// </summary>
public class NewNovelScreenMgr : MonoBehaviour
{
    public enum FaceType
    {
        None,
        Left,
        Right,
    }

    public GameObject msgPanel;
    public Text msgText;
    public Image leftFace;
    public Image rightFace;
    public GameObject[] optionButtons;
    public Text[] optionTexts;

    /// <summary>
    /// 押された選択肢（待っている間は -1）
    /// </summary>
    public int selectedIndex = -1;

    private bool tapMachi;

    public void ShowMsg(string text, Sprite face, FaceType faceType)
    {
        msgPanel.SetActive(true);
        msgText.text = text;
        leftFace.sprite = rightFace.sprite = face;
        leftFace.gameObject.SetActive(faceType == FaceType.Left);
        rightFace.gameObject.SetActive(faceType == FaceType.Right);
    }

    public void HideMsgPanel()
    {
        msgPanel.SetActive(false);
    }

    public IEnumerator WaitTap()
    {
        tapMachi = true;
        while (tapMachi)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The message panel's tap; it does nothing unless a line waits for it.
    /// </summary>
    public void OnTap()
    {
        tapMachi = false;
    }

    /// <summary>
    /// Shows one button per label and waits until one is pressed; selectedIndex then holds it.
    /// </summary>
    public IEnumerator Options(string[] labels)
    {
        for (var i = 0; i < optionButtons.Length; i++)
        {
            optionButtons[i].SetActive(i < labels.Length);
            optionTexts[i].text = i < labels.Length ? labels[i] : null;
        }
        selectedIndex = -1;
        while (selectedIndex < 0)
        {
            yield return null;
        }
        foreach (var button in optionButtons)
        {
            button.SetActive(false);
        }
    }

    /// <summary>
    /// A choice button's press; a button that isn't shown can't be pressed.
    /// </summary>
    public void OnClickOption(int index)
    {
        if (optionButtons[index].activeSelf)
        {
            selectedIndex = index;
        }
    }
}
