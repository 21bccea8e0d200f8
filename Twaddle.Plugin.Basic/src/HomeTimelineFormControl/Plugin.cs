/*
 * Registers the home timeline form control as a plugin. InstantiateFormControl builds a new
 * HomeTimeline from the given resolver on each call, and the other members report a fixed id,
 * name, description and usage estimates.
 */
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.HomeTimelineFormControl
{
  [PluginCategory(PluginCategory.FormControl)]
  [PluginDescription("HomeTimelinePluginDescription")]
  [PluginNetDisplayName("Home interface")]
  public class Plugin : IFormControlPlugin
  {
    public IFormControl InstantiateFormControl(IDependencyResolver resolver)
    {
      return new HomeTimeline(resolver);
    }
    
    public string Id
    {
      // A hard-coded string rather than typeof(...).FullName, so renaming the namespace or class
      // leaves this id unchanged.
      get { return "Twaddle.Plugin.Basic.HomeTimelineFormControl"; }
    }

    public string Name
    {
      get { return "Home interface"; }
    }

    public string Description
    {
      get 
      { 
        return "Interface to display your Home Timeline - updates and retweets from people you follow - the same as visiting twitter.com"; 
      }
    }

    public IPluginConfiguration Configuration(IAppSettings settings)
    {
      // Returns null, so this plugin offers no configuration.
      return null;
    }

    public UsageAmount Data
    {
      get { return UsageAmount.Minimal; }
    }

    public UsageAmount Memory
    {
      get { return UsageAmount.High; }
    }

    public UsageAmount CPU
    {
      get { return UsageAmount.High; }
    }

    public UsageAmount Battery
    {
      get { return UsageAmount.Medium; }
    }

    public UsageAmount Storage
    {
      get { return UsageAmount.Minimal; }
    }
  } // class Plugin
} // namespace
