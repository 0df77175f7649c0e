/// <summary>
/// A spoken command waiting to be carried out by a cycle.
/// </summary>
public class VoiceCommand
{
	private string request;

	public void ClearRequest()
	{
		request = null;
	}
}
