/// <summary>
/// The tutorial host's animated logo.
/// </summary>
public class TraceLogo : ProtoAnimation
{
	public static ProtoAnimation Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}
}
