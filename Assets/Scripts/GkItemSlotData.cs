
/// <summary>
/// One inventory slot as the UI shows it: the owned item (unique and count) with its item info.
/// kItemData always exists and is filled by copy; pkItemInfo is null until it is looked up.
/// </summary>
public class GkItemSlotData
{
	public GAME.ItemData kItemData;
	public GkItemInfo pkItemInfo;

	public GkItemSlotData()
	{
		kItemData = new GAME.ItemData();
		pkItemInfo = null;
	}
}
