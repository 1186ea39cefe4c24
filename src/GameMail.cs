/// <summary>
/// A mail in the inbox. Every mail gets its own id.
/// </summary>
public class GameMail
{
	public enum MailType
	{
		ask_heart = 0,
		send_heart = 1,
		// A received heart request is the same mail as one asking for a heart.
		request_heart = ask_heart,
	}

	public string id = System.Guid.NewGuid ().ToString ();
	public MailType type;
	public string from;
	public string to;
	public int count;
	public string text;

	/// <summary>
	/// The message type the game server knows the mail by.
	/// </summary>
	public static string MailTypeToString (MailType type)
	{
		return type == MailType.send_heart ? "heartsend" : "heartrequest";
	}
}
