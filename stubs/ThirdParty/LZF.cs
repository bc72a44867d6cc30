// Stand-in for the LZF compressor class (not the original): only its constructor is ever called (a field of PlayMakerFSMSerializer).
public class LZF
{
}
