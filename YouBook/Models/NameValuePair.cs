/*
 * Read-only pairing of a string name with an int value, both fixed by the constructor and exposed
 * through getters only.
 */
namespace Models
{
    internal class NameValuePair
    {
        private string name;
        private int value;

        public NameValuePair(string name, int value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public int Value
        {
            get
            {
                return value;
            }
        }
    }
}
