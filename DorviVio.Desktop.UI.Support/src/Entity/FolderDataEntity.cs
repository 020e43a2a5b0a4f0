/*
 * Folder node of a sync trace tree that keeps its children in insertion order; callers change the
 * list through Add, Remove and Clear and read it through Items.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DorviVio.Desktop.UI.Support.Entity
{
    #region FolderDataEntity
    public class FolderDataEntity 
        : SyncTraceDataEntity
    {
        public IEnumerable<SyncTraceDataEntity> Items
        {
            get
            {
                return _items;
            }
        }

        private List<SyncTraceDataEntity> _items =
            new List<SyncTraceDataEntity>();

        public void Add(SyncTraceDataEntity item) 
        {
            // Any other SyncTraceDataEntity type is rejected, while DriveDataEntity passes as a
            // folder. Duplicates are not checked, and Parent is not set here.
            if( !( item is FileDataEntity) && !(item is FolderDataEntity) )
            {
                throw new ArgumentException("Parameter item must be of " + typeof(FileDataEntity).Name + " or " + typeof(FolderDataEntity).Name + " !");
            }

            _items.Add(item); 
        }
        public bool Remove(SyncTraceDataEntity item)
        {
            return _items.Remove(item);
        }
        public void Clear()
        {
            _items.Clear();
        }
    } 
    #endregion
}
