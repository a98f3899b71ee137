/// <summary>
/// エンディング
/// </summary>
public static class Ends
{
    /// <summary>
    /// GoToEnd shows the member name through ToString, for example DARK_ELF.
    /// </summary>
    public enum EndType
    {
        WAKARERO,
        ROLICON,
        SWORD_TATE,
        HELM_KEN,
        DARK_ELF,
    }
}
