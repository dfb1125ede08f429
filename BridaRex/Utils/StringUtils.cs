/*
 * Holds two display-text helpers. One strips markup by dropping each '<'...'>' span. The other
 * either wraps the text in a span carrying the trim length, or turns literal \n sequences into
 * <br/> and cuts the text to that length with an ellipsis.
 */
using System;

namespace BridaRex.Utils
{
    class StringUtils
    {
        /// <summary>
        /// A null argument throws at the first IndexOf.
        /// </summary>
        public static string RemoveHTMLTags(string _stringHTML)
        {
            string sStringNoHTML = "";
            int start = 0;
            int i = 0;
            int j = 0;

            // First get the initial character ( < )
            j = _stringHTML.IndexOf("<");

            // Then the last character ( > )
            i = _stringHTML.IndexOf(">");

            // We have to be sure we have the correct flags
            if (j != -1 && i != -1)
            {

                // Each pass keeps the text from start up to '<' and resumes after the next '>'.
                // For "a<b>c<i>d" it keeps "a", then "c"; the tail "d" is added after the loop,
                // giving "acd".
                do
                {
                    sStringNoHTML += _stringHTML.Substring(start, j - start);

                    start = i + 1;

                    j = _stringHTML.IndexOf("<", start);
                    i = _stringHTML.IndexOf(">", start);

                } while (j != -1 && i != -1);

                if (start < _stringHTML.Length)
                {
                    sStringNoHTML += _stringHTML.Substring(start, _stringHTML.Length - start);
                }
            }
            else
            {
                sStringNoHTML = _stringHTML;
            }

            return sStringNoHTML;

        }

        public static string Trimming(string stringToTrimm, int trimmLenght = 80, bool isHtml = true)
        {
            string trimmString = stringToTrimm;
            if (isHtml)
            {
                trimmString = "<span trimValue=\"" + trimmLenght + "\">" + stringToTrimm + "</span>";
            }
            else
            {
                // replace \n with line breaks in model text
                string textTrimm = stringToTrimm;
                // Matches the two characters backslash and n, not a newline. The replacement
                // happens before the length check, so each <br/> counts as five characters.
                textTrimm = textTrimm.Replace("\\n", "<br/>");
                trimmString = textTrimm;
                // For ItemsControl
                if (trimmLenght < textTrimm.Length)
                {
                    // For example, "abcdef" with length 4 becomes "abcd..."; text at or under the
                    // length gets no ellipsis.
                    textTrimm = textTrimm.Substring(0, trimmLenght);
                    trimmString = textTrimm;
                    trimmString += "...";
                }
            }
            return trimmString;
        }
    }
}
