/*
 * Holds the application's single static dependency container and fills it with builders that map
 * each service interface to the code that produces it. Init must run before anything is resolved
 * through Resolver, since all of these registrations are made there. The host and uiThread passed
 * to Init are captured by delegates and returned on each resolve. Some registrations are wrapped
 * in SingletonBuilder, while others register only a delegate that constructs or returns its value
 * whenever the container invokes it. ResolverFor clones the filled container and overrides a few
 * services, so that a plugin gets its own event sink, path resolver, image factory and form host.
 */
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.UI.CommandQueue;
using Twaddle.UI.Controls;
using Twaddle.UI.Events;
using Twaddle.UI.Imaging;
using Twaddle.UI.MessageBox;
using Twaddle.UI.OAuth;
using Twaddle.UI.Utilities;
using Twaddle.UI.Cache;
using Twaddle.Common.Utilities;

namespace Twaddle.UI.MiniDI
{
	public class Container
	{
		/// <summary>
		/// Static, so every caller of Resolver, Injector and ResolverFor works with this one
		/// container for the life of the process.
		/// </summary>
		private static MemoryDependencyContainer fInstance = new MemoryDependencyContainer();

		public static void Init(ITwaddleFormControlHost host, IUIThread uiThread)
		{
			// Several later delegates resolve IDatabaseFactory when they run, so the avatar URL
			// repository and the status and direct message caches all use the factory registered
			// here.
			fInstance.Inject<IDatabaseFactory>(new SingletonBuilder<IDatabaseFactory>(
				new DelegateBuilder<IDatabaseFactory>(
					delegate(IDependencyResolver resolver, string name)
					{	return new Database.DatabaseFactory();	}
			)));
			// Returns the host passed to Init, captured by the anonymous delegate, so every
			// resolve yields that same object.
			fInstance.Inject<ITwaddleFormControlHost>(new DelegateBuilder<ITwaddleFormControlHost>(
				delegate(IDependencyResolver resolver, string name)
				{   return host;	}
			));
			fInstance.Inject<IUserInfo>(new SingletonBuilder<IUserInfo>(new DelegateBuilder<IUserInfo>(
				delegate(IDependencyResolver resolver, string name)
				{   return CurrentUserInfo.Info(); }
			)));
			fInstance.Inject<IAppSettings>(new SingletonBuilder<IAppSettings>(new DelegateBuilder<IAppSettings>(
				delegate(IDependencyResolver resolver, string name)
				{   return AppSettings.Bridge(); }
			)));
			fInstance.Inject<ILogger>(new SingletonBuilder<ILogger>(Logger.Builder));
			fInstance.Inject<IAvatarRepository>(new SingletonBuilder<IAvatarRepository>(AvatarCache.Builder));
			fInstance.Inject<IAvatarURLRepository>(new SingletonBuilder<IAvatarURLRepository>(
				new DelegateBuilder<IAvatarURLRepository>(delegate(IDependencyResolver resolver, string name)
				{	return Common.Repository.RepositoryFactory.AvatarURLRepository(resolver.Resolve<IDatabaseFactory>());	}
			)));
			fInstance.Inject<ICommandQueue>(new SingletonBuilder<ICommandQueue>(Bridge.Builder));
			// The conversation, post and send message forms each have their own registration, each
			// constructing its own FormCreator, so the three interfaces are not tied to one shared
			// object.
			fInstance.Inject<IConversationForm>(new SingletonBuilder<IConversationForm>(
				new DelegateBuilder<IConversationForm>(
					delegate(IDependencyResolver resolver, string name)
					{	return new FormCreator(resolver);	}
			)));
			fInstance.Inject<IPostForm>(new SingletonBuilder<IPostForm>(
				new DelegateBuilder<IPostForm>(
					delegate(IDependencyResolver resolver, string name)
					{	return new FormCreator(resolver);	}
			)));
			// Not wrapped in SingletonBuilder: the delegate reads the host's PostFormHandler
			// property each time it runs, so it returns whatever the host exposes at that moment.
			fInstance.Inject<IPostFormHandler>(
				new DelegateBuilder<IPostFormHandler>(
					delegate(IDependencyResolver resolver, string name)
					{	return resolver.Resolve<ITwaddleFormControlHost>().PostFormHandler;	}
			));
			fInstance.Inject<ISendMessageForm>(new SingletonBuilder<ISendMessageForm>(
				new DelegateBuilder<ISendMessageForm>(
					delegate(IDependencyResolver resolver, string name)
					{	return new FormCreator(resolver);	}
			)));
			// Like the post form handler, this reads the host's SendDirectMessageHandler property
			// each time the delegate runs.
			fInstance.Inject<ISendDirectMessageFormHandler>(
				new DelegateBuilder<ISendDirectMessageFormHandler>(
					delegate(IDependencyResolver resolver, string name)
					{	return resolver.Resolve<ITwaddleFormControlHost>().SendDirectMessageHandler;	}
			));
			fInstance.Inject<IIconBarItemFactory>(new DelegateBuilder<IIconBarItemFactory>(
				delegate(IDependencyResolver resolver, string name)
				{	return new IconBarItemFactory(resolver);	}
			));
			fInstance.Inject<IMenuItemFactory>(new SingletonBuilder<IMenuItemFactory>(Utilities.MenuItemFactory.Bridge.Builder));
			// There are three image factory registrations: the unnamed default and two registered
			// under names, which callers select by passing the name when resolving. Each
			// registration gets its own ImageFactoryBuilder.
			fInstance.Inject<IImageFactory>(new ImageFactoryBuilder());
			fInstance.Inject<IImageFactory>(new ImageFactoryBuilder(), "DefaultAvatarWhenNotFound");
			fInstance.Inject<IImageFactory>(new ImageFactoryBuilder(), "NullWhenNotFound");
			fInstance.Inject<IUIThread>(new DelegateBuilder<IUIThread>(
				delegate(IDependencyResolver resolver, string name)
				{	return uiThread;	}
			));
			// Each cache is a DictionaryCache given a miss factory's Fetch method as its loader.
			// Status and direct message miss factories take the database factory, while the user
			// miss factories take the resolver.
			fInstance.Inject<Interface.ICache<long, IStatus>>(new SingletonBuilder<Interface.ICache<long, IStatus>>(new DelegateBuilder<Interface.ICache<long, IStatus>>(
				delegate(IDependencyResolver resolver, string name)
				{	return new DictionaryCache<long, IStatus>(new Status.MissFactory(resolver.Resolve<IDatabaseFactory>()).Fetch);	}			
			)));
			fInstance.Inject<Interface.ICache<long, IDirectMessage>>(new SingletonBuilder<Interface.ICache<long, IDirectMessage>>(new DelegateBuilder<Interface.ICache<long, IDirectMessage>>(
				delegate(IDependencyResolver resolver, string name)
				{	return new DictionaryCache<long, IDirectMessage>(new DirectMessage.MissFactory(resolver.Resolve<IDatabaseFactory>()).Fetch);	}			
			)));
			fInstance.Inject<Interface.ICache<long, IUser>>(new SingletonBuilder<Interface.ICache<long, IUser>>(new DelegateBuilder<Interface.ICache<long, IUser>>(
				delegate(IDependencyResolver resolver, string name)
				{	return new DictionaryCache<long, IUser>(new User.MissFactory(resolver).Fetch);	}			
			)));
			fInstance.Inject<Interface.ICache<long, IUserWithStatus>>(new SingletonBuilder<Interface.ICache<long, IUserWithStatus>>(new DelegateBuilder<Interface.ICache<long, IUserWithStatus>>(
				delegate(IDependencyResolver resolver, string name)
				{	return new DictionaryCache<long, IUserWithStatus>(new User.WithStatusMissFactory(resolver).Fetch);	}			
			)));
			fInstance.Inject<IPathResolver>(new SingletonBuilder<IPathResolver>(new DelegateBuilder<IPathResolver>(
				delegate(IDependencyResolver resolver, string name)
				{	return new PathResolver(string.Empty);	}			
			)));
			// Nonce, timestamp and signature generators are plain delegates that construct a new
			// object each time they run. The OAuth registration below receives the resolver and
			// can obtain them from it.
			fInstance.Inject<INonceGenerator>(new DelegateBuilder<INonceGenerator>(
				delegate (IDependencyResolver resolver, string name)
				{	return new RandomNumberNonceGenerator();	}
			));
			fInstance.Inject<ITimestampGenerator>(new DelegateBuilder<ITimestampGenerator>(
				delegate (IDependencyResolver resolver, string name)
				{	return new UnixUTCTimestampGenerator();	}		
			));
			fInstance.Inject<ISignatureGenerator>(new DelegateBuilder<ISignatureGenerator>(
				delegate (IDependencyResolver resolver, string name)
				{	return new HMACSHA1SignatureGenerator();	}		
			));
			fInstance.Inject<IOAuth>(new DelegateBuilder<IOAuth>(
				delegate (IDependencyResolver resolver, string name) 
				{	return new UI.OAuth.OAuth(resolver);	}
			));
			fInstance.Inject<IMultipartFormHttpRequestContent>(new DelegateBuilder<IMultipartFormHttpRequestContent>(
				delegate (IDependencyResolver resolver, string name) 
				{	return new MultipartFormHttpRequestContent();	}
			));
			fInstance.Inject<IHttpRequestContent>(new DelegateBuilder<IHttpRequestContent>(
				delegate (IDependencyResolver resolver, string name) 
				{	return new PostHttpRequestContent();	}
			));
			// Hands out the existing PendingItemManager.Instance rather than constructing a new
			// manager.
			fInstance.Inject<IPendingItemManager>(new DelegateBuilder<IPendingItemManager>(
				delegate(IDependencyResolver resolver, string name)
				{	return PendingItemManager.Instance;	}
			));
			fInstance.Inject<IMessageBox>(MessageBox.MessageBox.Builder());
			// IEventRaiser and IEventSource both return SourceManager.EventSource, so raising and
			// subscribing go through the same object.
			fInstance.Inject<IEventRaiser>(new SingletonBuilder<IEventRaiser>(new DelegateBuilder<IEventRaiser>(
				delegate(IDependencyResolver resolver, string name)
				{	return Twaddle.UI.Events.SourceManager.EventSource;	}
			)));
			fInstance.Inject<IEventSource>(new SingletonBuilder<IEventSource>(new DelegateBuilder<IEventSource>(
				delegate(IDependencyResolver resolver, string name)
				{	return Twaddle.UI.Events.SourceManager.EventSource;	}
			)));
			// The application's own sink passes null where ResolverFor passes a plugin, and takes
			// its raiser from the IEventRaiser registration above.
			fInstance.Inject<IEventSink>(new SingletonBuilder<IEventSink>(new DelegateBuilder<IEventSink>(
				delegate(IDependencyResolver resolver, string name)
				{	return new EventSink(null, resolver.Resolve<IEventRaiser>());	}
			)));
		}

		private class GeneratorStub : INonceGenerator, ITimestampGenerator, IDependency
		{
			string INonceGenerator.Generate()
			{
				return "4169412";
			}

			string ITimestampGenerator.Generate()
			{
				return "1281247973";
			}
		}
		
		/// <summary>
		/// Both properties expose the same container; Injector lets callers add registrations to it
		/// after Init.
		/// </summary>
		public static IDependencyResolver Resolver { get { return fInstance; } }
		public static IDependencyInjector Injector { get { return fInstance; } }

		/// <summary>
		/// Convenience overload for callers that do not need the plugin container's injector; the
		/// local variable receives it and is then dropped.
		/// </summary>
		public static IDependencyResolver ResolverFor(Plugin info, IPlugin plugin) 
		{ 
			IDependencyInjector injector = null;
			return ResolverFor(info, plugin, ref injector); 
		}

		public static IDependencyResolver ResolverFor(Plugin info, IPlugin plugin, ref IDependencyInjector injector) 
		{
			// Clones the global container, so the injections below go to the clone and not to
			// fInstance.
			MemoryDependencyContainer container = fInstance.Clone() as MemoryDependencyContainer;
			// The plugin's sink is tied to the plugin object and uses SourceManager.EventSource
			// directly rather than resolving IEventRaiser.
			container.Inject<IEventSink>(new SingletonBuilder<IEventSink>(new DelegateBuilder<IEventSink>(
				delegate(IDependencyResolver resolver, string name)
				{	return new EventSink(plugin, SourceManager.EventSource);	}
			)));
			// Paths are based on the plugin's own info.Path. The image factory delegate below
			// resolves this registration, so plugin image loading is built on this path resolver.
			container.Inject<IPathResolver>(new DelegateBuilder<IPathResolver>(
				delegate(IDependencyResolver resolver, string name)
				{	return new PathResolver(info.Path);	}			
			));
			container.Inject<IImageFactory>(new DelegateBuilder<IImageFactory>(
				delegate(IDependencyResolver resolver, string name)
				{	
					return new SingletonImageFactory(resolver.Resolve<IPathResolver>());	
				}			
			));
			// The plugin's form host wraps the application's ITwaddleFormControlHost together with
			// the plugin's own resolver.
			container.Inject<IFormControlHost>(new SingletonBuilder<IFormControlHost>(new DelegateBuilder<IFormControlHost>(
				delegate(IDependencyResolver resolver, string name)
				{
					return new FormHostBridge(resolver.Resolve<ITwaddleFormControlHost>(), resolver);	
				}			
			)));
			// Returned through the ref parameter so the caller can add further plugin-specific
			// registrations to the clone.
			injector = container;
			return container; 
		}
	}
}
