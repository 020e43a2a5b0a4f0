/*
 * Holds per-user storage display settings: pin and hide flags, an optional order value and an
 * optional category id. It has a copy constructor that accepts null and equality that compares
 * field by field.
 */
namespace DorviVio.Windows.Common.Provision
{
    public class UserStorageProperties
    {
        public bool IsPinned { get; set; }

        public bool IsHidden { get; set; }

        public int? OrderValue { get; set; }

        public int? CategoryId { get; set; }

        public UserStorageProperties()
        {
        }

        /// <summary>
        /// A null usp gives false flags and a null order value and category id.
        /// </summary>
        public UserStorageProperties(UserStorageProperties usp)
        {
            this.IsPinned = usp?.IsPinned ?? false;
            this.IsHidden = usp?.IsHidden ?? false;
            this.OrderValue = usp?.OrderValue;
            this.CategoryId = usp?.CategoryId;
        }

        /// <summary>
        /// Arguments that are not UserStorageProperties fall back to reference equality. Nullable
        /// ints compare equal when both are null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is UserStorageProperties usp)
            {
                if (this.IsPinned != usp.IsPinned) return false;
                if (this.IsHidden != usp.IsHidden) return false;
                if (this.OrderValue != usp.OrderValue) return false;
                if (this.CategoryId != usp.CategoryId) return false;
                return true;
            }
            else
            {
                return base.Equals(obj);
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
