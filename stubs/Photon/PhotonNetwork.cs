// Stand-in for Photon's PhotonNetwork (multiplayer server client, not available here): no server is
// reached; it only keeps whether the client counts as connected.
public static class PhotonNetwork
{
	public static bool connected;

	public static void Disconnect()
	{
		connected = false;
	}
}
