using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DorviVio.Windows.LocalStore
{
    internal class IndexInfo
    {
        public int seqno { get; set; }
        public int cid { get; set; }
        public string name { get; set; }
    }
}
