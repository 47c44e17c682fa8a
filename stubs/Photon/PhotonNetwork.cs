// Stand-in for Photon's PhotonNetwork (multiplayer server client, not available here): no server is
// reached, so there is no connection for Disconnect to close.
public static class PhotonNetwork
{
	public static void Disconnect()
	{
	}
}
