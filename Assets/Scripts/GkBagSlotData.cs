
/// <summary>
/// One active bag buff as the inventory lists it: the buff id and type, and the item unique of
/// the bag that gives it.
/// </summary>
public class GkBagSlotData
{
	public int nBuffID;
	public int nBuffType;
	public int nItemUnique;
}
