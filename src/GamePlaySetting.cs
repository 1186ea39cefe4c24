/// <summary>
/// The state of the game being played.
/// </summary>
public static class GamePlaySetting
{
	public static GameBoard gameBoard;
}
