/// <summary>
/// A Photon serialization hook that reads or writes view state through a PhotonStream.
/// </summary>
public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
