/// <summary>
/// Holds the Sound layer name, assigned once in the static constructor.
/// </summary>
public class LayerMap
{

	public static string SOUND;

	static LayerMap ()
	{
		SOUND = "Sound";
	}
}
