public class GameItem
{
	public enum ItemType
	{
		remove_one_flower = 0,
		more_move = 1,
		more_time = 2,
		more_flower_after_end = 3,
	}

	public ItemType item_type;
	public string item_name;
	public int item_count;
	public bool consumable;

	/// <summary>
	/// The game's own item types are used up when played; an unknown type from the server is not.
	/// </summary>
	public static bool IsConsumableItem (ItemType type)
	{
		return System.Enum.IsDefined (typeof(ItemType), type);
	}
}
