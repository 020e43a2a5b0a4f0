/*
 * Describes a new-document template by key, title, name template and extension. Equals treats two
 * templates as equal only when all four strings match through CompareUtil.AreEqual. It checks them
 * in that order and stops at the first mismatch.
 */
using GalsaRio.Common.Utils;

namespace DorviVio.Windows.Common.Provision
{
    public class NewDocument
    {
        public string Key { get; set; }

        public string Title { get; set; }

        public string NameTemplate { get; set; }

        public string Extension { get; set; }

        /// <summary>
        /// An argument that is not a NewDocument becomes null through as, and its fields are then
        /// read as null via ?.
        /// </summary>
        public override bool Equals(object obj)
        {
            NewDocument doc = obj as NewDocument;
            if (CompareUtil.AreEqual(this.Key, doc?.Key))
            {
                if (CompareUtil.AreEqual(this.Title, doc?.Title))
                {
                    if (CompareUtil.AreEqual(this.NameTemplate, doc?.NameTemplate))
                    {
                        return CompareUtil.AreEqual(this.Extension, doc?.Extension);
                    }
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
