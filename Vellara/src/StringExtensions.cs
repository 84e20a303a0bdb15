/*
 * Returns the text with its first character upper-cased by the current culture; null or empty text
 * comes back unchanged.
 */
namespace Vellara
{
    static class StringExtensions
    {
        public static string UpperCaseFirstLetter(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            var chars = text.ToCharArray();
            chars[0] = char.ToUpper(chars[0]);
            return new string(chars);
        }
    }
}
