namespace DorviVio.Windows.Common.Config
{
    /// <summary>
    /// What happened to a storage in a <see cref="StorageChangeInfo"/>. The past-tense and the
    /// Update/Remove names are the same values as the names they stand beside, so a change made
    /// under one name is applied under the other.
    /// </summary>
    public enum StorageChangeAction
    {
        None,
        Add,
        Change,
        Delete,
        Rename,
        Created = Add,
        Changed = Change,
        Update = Change,
        Deleted = Delete,
        Remove = Delete,
        Renamed = Rename,
    }
}
