namespace Framework.baInterfaces
{
    /// <summary>
    /// Items of a list control, whatever the kind of UI holding them
    /// </summary>
    public abstract class baListCollection
    {
        /// <summary>
        /// Returns the index of the added item.
        /// </summary>
        public abstract int Add(object value);

        /// <summary>
        /// Equality is up to the list that holds the items.
        /// </summary>
        public abstract bool Contains(object value);
    }

    public class baListItem
    {
        public string Text { get; set; }

        public string Value { get; set; }
    }
}
