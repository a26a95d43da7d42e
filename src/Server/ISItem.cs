namespace Server
{
    /// <summary>
    ///     The player's inventory on the local server: the items {id:{c:count}} and the ids of the
    ///     items whose opening was shown.
    /// </summary>
    public interface ISItem
    {
        LitJson.JsonData getItemsBase();
        void setOpenItems(object items);
        object getOpenItems();

        /// <summary>
        /// Uses one of each item in the comma-separated id list.
        /// </summary>
        void useItems(string idsList);
    }
}
