/*
 * Builds context-menu items for one entry of a status list control, choosing how by the entry type
 * T. The constructor matches T against seven supported types and stores the matching builder, and
 * Generate calls that builder for each request. Each builder asks the owning control for the data
 * behind the clicked entry, casts it to the expected interface and asks the menu item factory for
 * the items at the stored location.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;

namespace Twaddle.Common.UI
{
    public class StatusListControlMenuCreator<T> : IStatusListControlMenuCreator
        where T : class
    {
        #region Member variables
        private MenuLocation fLocation;
        /// <summary>
        /// Kept after construction so the user-with-status builder can resolve a logger when it
        /// gets no data.
        /// </summary>
        private IDependencyResolver fResolver;
        /// <summary>
        /// Resolved once in the constructor and shared by all builders.
        /// </summary>
        private IMenuItemFactory fFactory;
        /// <summary>
        /// Source of the data behind each list entry, through DataForItem.
        /// </summary>
        private BaseTwaddleFormControl<T> fControl;
        /// <summary>
        /// Set once by the constructor and never null after it returns, which is why Generate calls
        /// it without checking.
        /// </summary>
        private ItemBuilderDelegate fBuilder;
        #endregion

        #region Constructor
        public StatusListControlMenuCreator(MenuLocation location, IDependencyResolver resolver, BaseTwaddleFormControl<T> control)
        {
            fLocation = location;
            fResolver = resolver;
            fFactory = fResolver.Resolve<IMenuItemFactory>();
            fControl = control;
            
            // The checks compare exact types, so T must be String or one of the listed interfaces
            // itself; a class that merely implements IStatus, for example, matches none. The types
            // all differ, so at most one branch assigns fBuilder.
            if (typeof(T) == typeof(String))
            {
                fBuilder = new ItemBuilderDelegate(this.StringBasedBuilder);
            }
            if (typeof(T) == typeof(IStatus))
            {
                fBuilder = new ItemBuilderDelegate(this.StatusBasedBuilder);
            }
            if (typeof(T) == typeof(IDirectMessage))
            {
                fBuilder = new ItemBuilderDelegate(this.MessageBasedBuilder);
            }
            if (typeof(T) == typeof(IUser))
            {
                fBuilder = new ItemBuilderDelegate(this.UserBasedBuilder);
            }
            if (typeof(T) == typeof(IUserWithStatus))
            {
                fBuilder = new ItemBuilderDelegate(this.UserWithStatusBasedBuilder);
            }
            if (typeof(T) == typeof(IPendingTweet))
            {
                fBuilder = new ItemBuilderDelegate(this.PendingTweetBasedBuilder);
            }
            if (typeof(T) == typeof(IPendingDirectMessage))
            {
                fBuilder = new ItemBuilderDelegate(this.PendingDirectMessageBasedBuilder);
            }
            // No match leaves fBuilder null, so the constructor throws rather than produce an
            // object that Generate could not use.
            if (fBuilder == null)
            {
                throw new ArgumentException("The Type argument must be either String, IStatus, IMessage, IUser, Pending Tweet or Pending Direct Message");
            }
        }
        #endregion

        #region IStatusListControlMenuCreator implementation
        public ICollection<MenuItem> Generate(IStatusListControl parent, IStatusListControlItem item)
        {
            List<MenuItem> menuItems = null;
            // A null parent or item returns null, not an empty collection, so callers must check
            // for null.
            if (parent != null && item != null)
            {
                // The builder's result is copied into a new List.
                menuItems = new List<MenuItem>(fBuilder(parent, item));
            }
            return menuItems;
        }
        #endregion

        #region Member delegates
        /// <summary>
        /// The shared signature that lets the constructor store any of the builders, chosen by T.
        /// </summary>
        private delegate ICollection<MenuItem> ItemBuilderDelegate(IStatusListControl parent, IStatusListControlItem item);
        #endregion

        #region Builders
        private ICollection<MenuItem> StringBasedBuilder(IStatusListControl parent, IStatusListControlItem item)
        {
            // The as cast yields null when the data is not of the expected type, and that null is
            // passed to the factory as is.
            return fFactory.Items(fLocation, fControl.DataForItem(parent, item) as String);
        }

        private ICollection<MenuItem> StatusBasedBuilder(IStatusListControl parent, IStatusListControlItem item)
        {
            return fFactory.Items(fLocation, fControl.DataForItem(parent, item) as IStatus);
        }

        private ICollection<MenuItem> MessageBasedBuilder(IStatusListControl parent, IStatusListControlItem item)
        {
            return fFactory.Items(fLocation, fControl.DataForItem(parent, item) as IDirectMessage);
        }

        private ICollection<MenuItem> UserBasedBuilder(IStatusListControl parent, IStatusListControlItem item)
        {
            return fFactory.Items(fLocation, fControl.DataForItem(parent, item) as IUser);
        }

        /// <summary>
        /// The menu holds the user's items first, then the items for the user's status. If the data
        /// is not an IUserWithStatus, the problem is logged and the menu is empty.
        /// </summary>
        private ICollection<MenuItem> UserWithStatusBasedBuilder(IStatusListControl parent, IStatusListControlItem item)
        {
            List<MenuItem> menuItems = new List<MenuItem>();
            IUserWithStatus userWithStatus = fControl.DataForItem(parent, item) as IUserWithStatus;
            if (userWithStatus != null)
            {
                // The cast makes overload resolution choose the IUser form of Items for the user
                // part.
                menuItems.AddRange(fFactory.Items(fLocation, (IUser)userWithStatus));
                menuItems.AddRange(fFactory.Items(fLocation, userWithStatus.Status));
            }
            else
            {
                fResolver.Resolve<ILogger>().WriteMessage("Got a request for a UserWithStatus menu but item was null!");
            }
            return menuItems;
        }

        private ICollection<MenuItem> PendingTweetBasedBuilder(IStatusListControl parent, IStatusListControlItem item)
        {
            return fFactory.Items(fLocation, fControl.DataForItem(parent, item) as IPendingTweet);
        }

        private ICollection<MenuItem> PendingDirectMessageBasedBuilder(IStatusListControl parent, IStatusListControlItem item)
        {
            return fFactory.Items(fLocation, fControl.DataForItem(parent, item) as IPendingDirectMessage);
        }
        #endregion
    }    
}
