/// <summary>
/// Written by the build; this build makes no billing key.
/// </summary>
public static class GeneratedBuildInfo {
	public const string androidPublicKey = "";
}
