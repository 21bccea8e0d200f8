/*
 * Registers the mentions task with the host, storing the resolver handed to Initialise and
 * building a new Task with it on each InstantiateTask call. Initialise must therefore run first,
 * or tasks receive a null resolver. The other members are fixed metadata: identity strings, a
 * default interval of 15, no configuration object and usage estimates.
 */
using System;
using Twaddle.Common.Relationship;
using Twaddle.Common.Repository;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Plugin.Basic.MentionsTask
{
  public class Plugin : ITaskPlugin
  {
    private IDependencyResolver fResolver;

    public int DefaultInterval
    {
      get { return 15; }
    }

    public void Initialise(IDependencyResolver resolver)
    {
      fResolver = resolver;
    }

    public ITask InstantiateTask()
    {
      // Every task created shares the one stored resolver.
      return new Task(fResolver);
    }

    public string Id
    {
      get { return "Twaddle.Plugin.Basic.MentionsTask"; }
    }

    public string Name
    {
      get { return "Mentions"; }
    }

    public string Description
    {
      get { return "Retrieves recent mentions of your username"; }
    }

    public IPluginConfiguration Configuration(IAppSettings settings)
    {
      return null;
    }

    public UsageAmount Data
    {
      get { return UsageAmount.Low; }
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
      get { return UsageAmount.Medium; }
    }

    public UsageAmount Storage
    {
      get { return UsageAmount.Minimal; }
    }
  }
}
