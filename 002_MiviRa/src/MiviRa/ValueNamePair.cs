/*
 * Plain mutable pair of a value and its display name. The parameterless constructor allows filling
 * both properties through setters.
 */
namespace MiviRa
{
    public class ValueNamePair<T>
    {
        public ValueNamePair()
        {
        }

        public ValueNamePair(T Value, string Name)
        {
            this.Value = Value;
            this.Name = Name;
        }

        public T Value
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }
    }
}
