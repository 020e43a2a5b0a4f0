/*
 * Entity Framework row in ServerEvents recording one server change: event id and time, action,
 * names, URL, server and local times and sizes. The copy constructor builds it from an ESFiles,
 * turning the item's long server times into DateTime values.
 */
using GalsaRio.Common.Utils;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DorviVio.Windows.LocalStore
{
    [Table("ServerEvents")]
    public class ServerChangeEvent
    {
        [Key]
        public long Id { get; set; }

        [Required]
        public long EventId { get; set; }

        [Required]
        public DateTime EventTime { get; set; }

        [Required]
        public QueueFileAction EventAction { get; set; }

        /// <summary>
        /// Derived from EventAction; the empty setter lets Entity Framework map the column, and a
        /// value loaded from it is discarded in favour of the enum's name.
        /// </summary>
        public string EventActionName
        {
            get { return EventAction.ToString(); }
            set {  }
        }

        [Required]
        public string Name { get; set; }

        public string OldName { get; set; }

        [Required]
        public string ServerUrl { get; set; }

        [Required]
        public DateTime ServerModifyTime { get; set; }

        [Required]
        public DateTime ServerCreateTime { get; set; }


        [Required]
        public DateTime LocalModifyTime { get; set; }

        [Required]
        public long ServerSize { get; set; }
        [Required]
        public long LocalSize { get; set; }


        public ServerChangeEvent()
        {

        }


        /// <summary>
        /// EventId and EventTime come from ESFiles members kept out of its tables; LocalLMT is
        /// copied as stored, with no further kind conversion.
        /// </summary>
        public ServerChangeEvent(ESFiles ESFile)
        {
            EventId = ESFile.EventId;
            EventTime = ESFile.EventTime;
            EventAction = ESFile.FileAction;
            Name = ESFile.Name;
            OldName = ESFile.OldName;
            ServerUrl = ESFile.FileURL;
            ServerModifyTime = DateTimeUtil.DateTimeFromUnixTimestamp(ESFile.ServerLMT);
            ServerCreateTime = DateTimeUtil.DateTimeFromUnixTimestamp(ESFile.ServerCreationTime);
            ServerSize = ESFile.ServerSize;
            LocalModifyTime = ESFile.LocalLMT;
            LocalSize = ESFile.LocalSize;          
        }
    }
}
