namespace Twaddle.Interface
{
	public interface IPlugin
	{
		string Id { get; }
		string Name { get; }
		string Description { get; }

		/// <summary>
		/// May return null when the plugin has nothing to configure.
		/// </summary>
		IPluginConfiguration Configuration(IAppSettings settings);

		UsageAmount Data { get; }
		UsageAmount Memory { get; }
		UsageAmount CPU { get; }
		UsageAmount Battery { get; }
		UsageAmount Storage { get; }
	}
}
