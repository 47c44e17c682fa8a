/*
 * Holds a friend's name, online state and room, and formats them as one status line.
 */
using System;

public class FriendInfo
{
    public string Name { get; protected internal set; }
    public bool IsOnline { get; protected internal set; }
    public string Room { get; protected internal set; }
    public bool IsInRoom { get { return this.IsOnline && !String.IsNullOrEmpty(this.Room); } }

    public override string ToString()
    {
        // Offline wins; an online friend with a non-empty Room reads "playing", otherwise "on
        // master".
        return string.Format("{0}\t is: {1}", Name, !IsOnline ? "offline" : IsInRoom ? "playing" : "on master");
    }
}
