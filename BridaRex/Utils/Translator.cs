using BridaRex.Utils.Scan;

namespace BridaRex.Utils
{
    public class Translator
    {
        /// <summary>
        /// All strings to translate all around the project should be wraped in this method
        /// </summary>
        /// <param name="stringToTranslate"></param>
        /// <returns></returns>
        public static string UATranslate(string stringToTranslate)
        {
            // Needs GlobalDataModel.Instance and its TranslateData to exist when called; it is a
            // static call with no fallback to the untranslated text.
            return GlobalDataModel.Instance.TranslateData.Translate(stringToTranslate);
        }

        /// <summary>
        /// Returns the input unchanged, so a string passed here is kept out of translation while
        /// the call still shows where text enters the UI.
        /// </summary>
        public static string UANoTranslate(string stringToTranslate)
        {
            return stringToTranslate;
        }
    }
}
