/*
 * Holds one integer status code in a field exposed through a property that reads and writes it
 * without checks.
 */
namespace PelmeRia
{
    public class FentevoCommandStatus
    {
        private int _Code;

        public int Code
        {
            get
            {
                return _Code;
            }
            set
            {
                _Code = value;
            }
        }
    }
}
