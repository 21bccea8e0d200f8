/*
 * Creates a Retweets form control from the resolver passed to each InstantiateFormControl call,
 * keeping no resolver of its own. The remaining members are fixed metadata: identity strings, no
 * configuration object, and usage estimates.
 */
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.RetweetsFormControl
{
  public class Plugin : IFormControlPlugin
  {
    public IFormControl InstantiateFormControl(IDependencyResolver resolver)
    {
      // A new control is built on every call.
      return new Retweets(resolver);
    }

    public string Id
    {
      get { return "Twaddle.Plugin.Basic.RetweetsFormControl"; }
    }

    public string Name
    {
      get { return "Retweets interface"; }
    }

    public string Description
    {
      get { return "Interface to display recent retweets from people you follow"; }
    }

    public IPluginConfiguration Configuration(IAppSettings settings)
    {
      return null;
    }

    public UsageAmount Data
    {
      get { return UsageAmount.None; }
    }

    public UsageAmount Memory
    {
      get { return UsageAmount.Minimal; }
    }

    public UsageAmount CPU
    {
      get { return UsageAmount.Low; }
    }

    public UsageAmount Battery
    {
      get { return UsageAmount.Minimal; }
    }

    public UsageAmount Storage
    {
      get { return UsageAmount.None; }
    }
  }
}
