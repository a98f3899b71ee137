// Stand-in for Unity's UI package (UnityEngine.UI): only the members that the game's code calls;
// nothing is drawn.
using UnityEngine;

namespace UnityEngine.UI
{
    /// <summary>
    /// 画像
    /// </summary>
    public class Image : Component
    {
        public Color color = new Color(1, 1, 1, 1);
        public Sprite sprite;
    }

    /// <summary>
    /// テキスト
    /// </summary>
    public class Text : Component
    {
        public string text;
    }
}
