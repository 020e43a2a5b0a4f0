/*
 * Value converter whose casts return the value unchanged both ways; null passes, and a non-string
 * value throws InvalidCastException.
 */
using PetaPoco;

namespace DorviVio.Windows.LocalStore.Models
{
    class TitleConverterAttribute : ValueConverterAttribute
    {
        public override object ConvertFromDb(object value)
        {
            return (string)value;
        }

        public override object ConvertToDb(object value)
        {
            return (string)value;
        }
    }
}
