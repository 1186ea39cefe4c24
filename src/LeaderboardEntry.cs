/*
 * Pairs a friend with a score; CompareTo reverses the usual order so that sorting puts the highest
 * score first, for example 80 before 50.
 */
using UnityEngine;

public class LeaderboardEntry: System.IComparable
{
	public FriendInfo LinkedFriendInfo;
	public int Score;
	public bool isMe;

	public int CompareTo (object obj)
	{
		LeaderboardEntry other = (LeaderboardEntry)obj;
		return other.Score.CompareTo (this.Score);
	}
}
