/*
 * Two text helpers. One strips angle-bracket tags from a string; the other prepares text for
 * display, either by wrapping it in a span that carries a trim length or by cutting it to that
 * length.
 */
using System;


namespace BridaRex.Utils
{
    class StringUtils
    {
        public static string RemoveHTMLTags(String _stringHTML)
        {
            String result = "";
            int pos = 0;

            int posAngInit = _stringHTML.IndexOf('<');
            int posAngEnd = _stringHTML.IndexOf('>');


            // Text that lacks either a '<' or a '>' comes back unchanged. Otherwise the text up to
            // each '<' is kept and scanning resumes after the next '>', so "a<b>c" gives "ac".
            // Anything after the last tag is appended at the end.
            if (posAngInit != -1 && posAngEnd != -1)
            {
                do
                {
                    result += _stringHTML.Substring(pos, posAngInit - pos);
                    pos = posAngEnd + 1;

                    posAngInit = _stringHTML.IndexOf('<', pos);
                    posAngEnd = _stringHTML.IndexOf('>', pos);



                } while (posAngInit != -1 && posAngEnd != -1);

                if (pos < _stringHTML.Length)
                    result += _stringHTML.Substring(pos, _stringHTML.Length - pos);
            }
            else
                result = _stringHTML;



            return result;
        }

        public static string Trimming(string stringToTrimm, int trimmLenght = 80, bool isHtml = true)
        {
            string result = stringToTrimm;

            if (isHtml)
            {
                // In HTML mode nothing is cut here; the length only travels along as the trimValue
                // attribute.
                result = string.Format("<span trimValue=\"{0}\">{1}</span>",trimmLenght, stringToTrimm);
            }
            else
            {
                
                string normalizedString = stringToTrimm;
                // Replaces the two-character sequence backslash-n, not a newline character, and
                // the inserted <br/> counts toward the length check. With the default of 80, a
                // 90-character result becomes its first 80 characters plus "...".
                normalizedString = normalizedString.Replace("\\n", "<br/>");
                result = normalizedString;

                if (trimmLenght < normalizedString.Length)
                {
                    normalizedString = normalizedString.Substring(0, trimmLenght);
                    result = normalizedString + "...";
                }                
            }


            return result;
        }
    }
}
