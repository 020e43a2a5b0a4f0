/*
 * Describes a drive category by a nullable Id and a color. The Color getter reports "None" when no
 * color is set, so an unset color and an explicit "None" compare equal.
 */
using GalsaRio.Common.Utils;

namespace DorviVio.Windows.Common.Provision
{
    public class DriveCategory
    {
        public int? Id { get; set; }

        private string _color;

        public string Color
        {
            get => this._color ?? "None";
            set => this._color = value;
        }

        public override bool Equals(object obj)
        {
            DriveCategory drive = obj as DriveCategory;
            // Equality needs both Id and Color to match through CompareUtil.AreEqual. An argument
            // that is not a DriveCategory becomes null through as, and its fields are then read as
            // null.
            if (CompareUtil.AreEqual(this.Id, drive?.Id))
            {
                return CompareUtil.AreEqual(this.Color, drive?.Color);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
