// Stand-in for AndroidAppEvents, the glue to the Android activity's life cycle, written from this project's calls. The
// engine stand-in already sends the pause and resume messages, so there is nothing to set up.
public class AndroidAppEvents
{
	public static void SetupInstance()
	{
	}
}
