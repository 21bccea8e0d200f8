namespace Twaddle.Interface
{
	/// <summary>
	/// The folder a relative path is taken from: the program's, its Content folder, or the
	/// plugin's own.
	/// </summary>
	public enum PathBase
	{
		ApplicationWorkingDirectory,
		ContentDirectory,
		PluginDirectory
	}

	public interface IPathResolver : IDependency
	{
		string Resolve(string path, PathBase pathBase);
	}
}
