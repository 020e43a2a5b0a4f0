/*
 * ESFileInfo plus an id, suffix, deletion time and owner full name; no logic.
 */
using System;

namespace DorviVio.Windows.Common.Data
{
    public class RBFileInfo : ESFileInfo
    {
        public int Id { get; set; }

        public string Suffix { get; set; }

        public DateTime DeleteTime { get; set; }

        public string OwnerFullname { get; set; }
    }
}
