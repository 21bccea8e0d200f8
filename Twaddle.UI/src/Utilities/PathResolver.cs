/*
 * Maps a relative path onto the application, content or plugin directory.
 */
using System.IO;
using Twaddle.Interface;

namespace Twaddle.UI.Utilities
{
	public class PathResolver : IPathResolver
	{
		private string fPluginPath;

		public PathResolver(string pluginPath)
		{
			fPluginPath = pluginPath;
		}

		#region IPathResolver Members

		public string Resolve(string path, PathBase pathBase)
		{
			// Backslashes become the platform separator first. For example, "img\a.png" under
			// ContentDirectory becomes the application path, then "Content", then "img/a.png".
			path = path.Replace('\\', Path.DirectorySeparatorChar);

			// Any other PathBase returns the path as given. Path.Combine also returns a rooted
			// path unchanged.
			switch (pathBase)
			{
				case PathBase.ApplicationWorkingDirectory:
					path = Path.Combine(Constants.Application.Path, path);
					break;
				case PathBase.ContentDirectory:
					path = Path.Combine(Path.Combine(Constants.Application.Path, "Content"), path);
					break;
				case PathBase.PluginDirectory:
					path = Path.Combine(fPluginPath, path);
					break;
			}

			return path;
		}

		#endregion
	}
}
