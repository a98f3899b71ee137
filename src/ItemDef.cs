/// <summary>
/// アイテム定義
/// </summary>
public class ItemDef
{
    public string itemName;
}
