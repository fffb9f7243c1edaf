/*
 * Holds the fixed message texts and the source tag that loaders attach to logged entries.
 * XmlLoader prefixes ParsingFailedMessage to an XmlException's own message and passes ErrorSource
 * with every error and warning.
 */
namespace Core.Xml
{
    internal sealed class ErrorMessages
    {
        public const string ColorAttributeError = "Invalid color attribute value";
        public const string IntegerAttributeError = "Invalid integer attribute value";
        public const string NumberAttributeError = "Invalid number attribute value";
        public const string LengthAttributeError = "Invalid length attribute value";

        public const string InternalErrorMessage = "Internal error. Please, contact Dalronia at 'support@vendor.example' to report the problem";

        /// <summary>
        /// The trailing space separates this prefix from the appended exception message.
        /// </summary>
        public const string ParsingFailedMessage = "Parsing failed: incorrect XML file ";
        public const string TransformFailedMessage = "XSL transformation failed: incorrect XSL or XML file";

        public const string PercentNotRefinedMessage = "Using XmlLength.ToDouble( percents ) in not-refined tree";

        public const string ErrorSource = "Dalronia.Xml";
    }
}
