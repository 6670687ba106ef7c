/*
 * Holds a language id that only the constructor sets, with no check on its value.
 */
namespace SimpleLocalization.Models
{
    public class Language
    {
        public Language(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }
}
