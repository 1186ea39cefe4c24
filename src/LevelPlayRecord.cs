/// <summary>
/// One level's recorded score and star count, which GameManager loads and saves in PlayerPrefs.
/// </summary>
public class LevelPlayRecord
{
	public int level;
	public int score;
	public int star;
}
