namespace CMCCommon
{
	/// <summary>
	/// Implemented by the host program that starts the marker; the overlay calls it when it closes.
	/// </summary>
	public interface IMarkerOwner
	{
		void OnMarkerClosed();
	}
}
