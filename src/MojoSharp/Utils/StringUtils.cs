using System.Text.RegularExpressions;

namespace MojoSharp.Utils
{
    public static class StringUtils
    {
        /// <summary>
        /// The grammar has no separator between statements and a block ends where its next
        /// expression fails without reading input, so whitespace is removed; text literals keep
        /// theirs and the "var " and "gvar " keywords keep their one trailing space.
        /// </summary>
        public static string Clean(string script)
        {
            return Regex.Replace(script, "(\"[^\"]*\")|\\b(g?var)\\s+|\\s+", m => m.Groups[1].Success ? m.Value : m.Groups[2].Success ? m.Groups[2].Value + " " : "");
        }
    }
}
