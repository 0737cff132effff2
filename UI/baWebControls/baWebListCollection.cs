/*
 * Adapts a web ListItemCollection to the framework's baListCollection, so items added through a
 * control's ListItems go straight into that control's list.
 */
using System;
using System.Reflection;
using System.Web.UI.WebControls;

using Framework.UI.baController;
using Framework.baInterfaces;
using Framework.Lib;


namespace Framework.UI.baWebControls
{
    internal class baWebListCollection : baListCollection
    {
        public baWebListCollection(ListItemCollection aListCollection)
            : base()
        {
            Items = aListCollection;
        }

        private ListItemCollection Items = null;

        /// <summary>
        /// Expects a baListItem and copies its text and value into a new ListItem. It returns the
        /// new item's index, for example 2 after two existing items.
        /// </summary>
        public override int Add(object value)
        {
            try
            {
                Items.Add(
                    new ListItem(
                        ((baListItem)value).Text,
                        ((baListItem)value).Value));
                return Items.Count - 1;
            }
            catch (Exception e)
            {
                throw new baException(e, MethodBase.GetCurrentMethod());
            }
        }



        /// <summary>
        /// Builds a fresh ListItem from the argument, so the lookup relies on ListItem equality by
        /// text and value rather than on the same instance.
        /// </summary>
        public override bool Contains(object value)
        {
            try
            {
                return Items.Contains(
                            new ListItem(
                                ((baListItem)value).Text,
                                ((baListItem)value).Value));
            }
            catch (Exception e)
            {
                throw new baException(e, MethodBase.GetCurrentMethod());
            }
        }

    }
}
