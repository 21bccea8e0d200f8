/*
 * Collects context-menu items from menu plugins. Init creates every plugin enabled in settings,
 * hands each one a resolver built for it, and keeps them in a static list. Bridge is the
 * IMenuItemFactory given to other code and has one Items overload per kind of target. Each
 * overload asks every plugin allowed at the requested menu location for its items, then groups
 * them by category with a separator between groups. Bridge holds no state, so every instance,
 * whether from Factory or from its dependency builder, reads the same plugin list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using OpenNETCF;
using OpenNETCF.Diagnostics;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.UI.Controls;
using Twaddle.UI.MiniDI;

namespace Twaddle.UI.Utilities
{
    public static class MenuItemFactory
    {
        #region Variable Declarations

        /// <summary>
        /// Null until Init runs, so Init must come before any Bridge.Items call, which enumerates
        /// this list.
        /// </summary>
        private static List<IMenuPlugin> fPlugin;

        #endregion


        /// <summary>
        /// Replaces the list on each call rather than adding to it, so calling it again re-creates
        /// every enabled plugin.
        /// </summary>
        public static void Init(Control mainThread, ITwaddleFormControlHost host)
        {
            fPlugin = new List<IMenuPlugin>();

            IList<Plugin> plugins = PluginFinder.Plugins<IMenuPlugin>();
            foreach (Plugin info in plugins)
            {
                // A plugin with no saved enable flag counts as enabled, because true is the
                // default passed to Get.
                if (AppSettings.Get<bool>(Constants.Settings.Plugins.EnableKey(info), true))
                {
                    IMenuPlugin plugin = info.CreateInstance<IMenuPlugin>();
                    // Each plugin gets a resolver built from its info and instance, and Init
                    // receives that resolver before the plugin is listed.
                    IDependencyResolver resolver = 
                        Twaddle.UI.MiniDI.Container.ResolverFor(info, plugin);

                    plugin.Init(resolver);

                    fPlugin.Add(plugin);
                }
            }
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public static IList<IMenuPlugin> Plugins
        {
            get { return fPlugin; }
        }

        public static IMenuItemFactory Factory
        {
            // Returns a new Bridge on every read; the instances differ but share the static plugin
            // list.
            get { return new Bridge(); }
        }

        #region MenuItemFactoryBridge class definition

        public class Bridge :
            IMenuItemFactory
        {
            /// <summary>
            /// Lets the dependency container produce a Bridge when IMenuItemFactory is resolved.
            /// </summary>
            public static MiniDI.IDependencyBuilder<IMenuItemFactory> Builder
            {
                get { return new DependencyBuilder(); }
            }

            #region IMenuItemFactory Members

            /// <summary>
            /// With a null text only a trace line is written, and an empty collection comes back,
            /// since MenuItems adds nothing for no entries.
            /// </summary>
            public ICollection<MenuItem> Items(
                MenuLocation location,
                String text)
            {
                List<IMenuItemInfo> items =
                    new List<IMenuItemInfo>();

                if (text != null)
                {
                    ICollection<IMenuItemInfo> itemsForPlugin;
                    foreach (IMenuPlugin plugin in MenuItemFactory.Plugins)
                    {
                        // Plugins that the location settings exclude are not asked for items at
                        // all.
                        if (Constants.Settings.Plugins.MenuItem.ShowForLocation(plugin, location))
                        {
                            itemsForPlugin = plugin.Items(text);
                            // A plugin may return null or an empty collection, and either
                            // contributes nothing.
                            if (itemsForPlugin != null &&
                                itemsForPlugin.Count > 0)
                            {
                                items.AddRange(itemsForPlugin);
                            }
                        }
                    }
                }
                else
                {
                    Trace2.WriteLine("MenuItemFactory::Items() called for a null string");
                }

                return MenuItems(items);
            }

            /// <summary>
            /// Same gathering as the text overload with the status passed to each plugin. A null
            /// status yields an empty collection.
            /// </summary>
            public ICollection<MenuItem> Items(
                MenuLocation location, 
                IStatus status)
            {
                List<IMenuItemInfo> items =
                    new List<IMenuItemInfo>();

                if (status != null)
                {
                    ICollection<IMenuItemInfo> itemsForPlugin;
                    foreach (IMenuPlugin plugin in MenuItemFactory.Plugins)
                    {
                        if (Constants.Settings.Plugins.MenuItem.ShowForLocation(plugin, location))
                        {
                            itemsForPlugin = plugin.Items(status);
                            if (itemsForPlugin != null &&
                                itemsForPlugin.Count > 0)
                            {
                                items.AddRange(itemsForPlugin);
                            }
                        }
                    }
                }
                else
                {
                    Trace2.WriteLine("MenuItemFactory::Items() called for a null status!");
                }

                return MenuItems(items);
            }

            /// <summary>
            /// Same gathering with the user passed to each plugin. A null user yields an empty
            /// collection.
            /// </summary>
            public ICollection<MenuItem> Items(
                MenuLocation location, 
                IUser user)
            {
                List<IMenuItemInfo> items =
                    new List<IMenuItemInfo>();

                if (user != null)
                {
                    ICollection<IMenuItemInfo> itemsForPlugin;
                    foreach (IMenuPlugin plugin in MenuItemFactory.Plugins)
                    {
                        if (Constants.Settings.Plugins.MenuItem.ShowForLocation(plugin, location))
                        {
                            itemsForPlugin = plugin.Items(user);
                            if (itemsForPlugin != null &&
                                itemsForPlugin.Count > 0)
                            {
                                items.AddRange(itemsForPlugin);
                            }
                        }
                    }
                }
                else
                {
                    Trace2.WriteLine("MenuItemFactory::Items() called for a null user");
                }

                return MenuItems(items);
            }

            /// <summary>
            /// Same gathering with the direct message passed to each plugin. A null message yields
            /// an empty collection.
            /// </summary>
            public ICollection<MenuItem> Items(
                MenuLocation location, 
                IDirectMessage message)
            {
                List<IMenuItemInfo> items =
                    new List<IMenuItemInfo>();

                if (message != null)
                {
                    ICollection<IMenuItemInfo> itemsForPlugin;
                    foreach (IMenuPlugin plugin in MenuItemFactory.Plugins)
                    {
                        if (Constants.Settings.Plugins.MenuItem.ShowForLocation(plugin, location))
                        {
                            itemsForPlugin = plugin.Items(message);
                            if (itemsForPlugin != null &&
                                itemsForPlugin.Count > 0)
                            {
                                items.AddRange(itemsForPlugin);
                            }
                        }
                    }
                }
                else
                {
                    Trace2.WriteLine("MenuItemFactory::Items() called for a null message");
                }

                return MenuItems(items);
            }

            /// <summary>
            /// Same gathering with the pending tweet passed to each plugin. A null one yields an
            /// empty collection.
            /// </summary>
            public ICollection<MenuItem> Items(
                MenuLocation location, 
                IPendingTweet pending)
            {
                List<IMenuItemInfo> items =
                    new List<IMenuItemInfo>();

                if (pending != null)
                {
                    ICollection<IMenuItemInfo> itemsForPlugin;
                    foreach (IMenuPlugin plugin in MenuItemFactory.Plugins)
                    {
                        if (Constants.Settings.Plugins.MenuItem.ShowForLocation(plugin, location))
                        {
                            itemsForPlugin = plugin.Items(pending);
                            if (itemsForPlugin != null &&
                                itemsForPlugin.Count > 0)
                            {
                                items.AddRange(itemsForPlugin);
                            }
                        }
                    }
                }
                else
                {
                    Trace2.WriteLine("MenuItemFactory::Items() called for a null pending tweet");
                }

                return MenuItems(items);
            }

            /// <summary>
            /// Same gathering with the pending direct message passed to each plugin. A null one
            /// yields an empty collection.
            /// </summary>
            public ICollection<MenuItem> Items(
                MenuLocation location,
                IPendingDirectMessage pending)
            {
                List<IMenuItemInfo> items =
                    new List<IMenuItemInfo>();

                if (pending != null)
                {
                    ICollection<IMenuItemInfo> itemsForPlugin;
                    foreach (IMenuPlugin plugin in MenuItemFactory.Plugins)
                    {
                        if (Constants.Settings.Plugins.MenuItem.ShowForLocation(plugin, location))
                        {
                            itemsForPlugin = plugin.Items(pending);
                            if (itemsForPlugin != null &&
                                itemsForPlugin.Count > 0)
                            {
                                items.AddRange(itemsForPlugin);
                            }
                        }
                    }
                }
                else
                {
                    Trace2.WriteLine("MenuItemFactory::Items() called for a null pending message");
                }

                return MenuItems(items);
            }

            #endregion

            #region Private

            /// <summary>
            /// Groups entries by Category and keeps each category's items in the order the plugins
            /// supplied them. It then emits the groups in the dictionary's key order with a
            /// separator between them. Entries A (File), B (Edit), C (File) give A, C, -, B when
            /// File is enumerated first.
            /// </summary>
            private ICollection<MenuItem> MenuItems(ICollection<IMenuItemInfo> info)
            {
                List<MenuItem> items = new List<MenuItem>();
                Dictionary<string, List<MenuItem>> category; 
                
                category =
                    new Dictionary<string, List<MenuItem>>();

                List<MenuItem> listForCategory;
                foreach (IMenuItemInfo entry in info)
                {
                    listForCategory = null;

                    // TryGetValue sets the out value to null on a miss, so a first-seen category
                    // gets a new list.
                    if (!category.TryGetValue(entry.Category, out listForCategory))
                    {
                        listForCategory = new List<MenuItem>();
                    }

                    listForCategory.Add(entry.MenuItem);
                    // Only needed for a new list; for an existing one it stores the same reference
                    // again.
                    category[entry.Category] = listForCategory;
                }

                MenuItem dash;

                foreach (string cat in category.Keys)
                {
                    listForCategory = category[cat];
                    items.AddRange(listForCategory);

                    // always place a separator between categories
                    dash = new MenuItem();
                    // A menu item whose text is a single hyphen is shown as a separator line.
                    dash.Text = "-";
                    items.Add(dash);
                }

                // remove the last dash we added
                if (items.Count > 0)
                {
                    // Each group was followed by a separator, so the last item is always one.
                    // Dropping it leaves separators only between groups, and an empty result has
                    // nothing to drop.
                    items.RemoveAt(items.Count - 1);
                }

                return items;
            }

            #endregion


            #region DependencyBuilder

            private class DependencyBuilder
                : IDependencyBuilder<IMenuItemFactory>
            {
                /// <summary>
                /// Ignores the resolver and name; every build yields a fresh Bridge.
                /// </summary>
                public IMenuItemFactory Build(IDependencyResolver resolver, string name)
                {
                    return new Bridge();
                }
            }

            #endregion
        }
        #endregion
    }
}
