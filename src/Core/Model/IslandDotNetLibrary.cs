/*
 * Defines four exception types, for processing, configuration, read and write errors, along with
 * an XML attribute that holds its text as a bool. BooleanAttribute overrides the Parse and
 * Initialize hooks of XmlAttribute. Initialize resets the stored value to false, and Parse either
 * falls back to Initialize or converts the text with bool.Parse.
 */
namespace Core.Model {
    [System.Serializable]
    internal class ProcessingException : System.Exception {
        public ProcessingException() {
        }
        public ProcessingException(string message) : base(message) {
        }
        public ProcessingException(string message, System.Exception innerException) : base(message, innerException) {
        }
        /// <summary>
        /// This protected constructor lets a serializer rebuild a ProcessingException from
        /// SerializationInfo and StreamingContext.
        /// </summary>
        protected ProcessingException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
        }
    }
}

namespace Core.Xml {
    [System.Serializable]
    internal class ConfigurationException : System.Exception {
        public ConfigurationException() {
        }
        public ConfigurationException(string message) : base(message) {
        }
        public ConfigurationException(string message, System.Exception innerException) : base(message, innerException) {
        }
    }
    [System.Serializable]
    internal class ReadException : System.Exception {
        public ReadException() {
        }
        public ReadException(string message) : base(message) {
        }
        public ReadException(string message, System.Exception innerException) : base(message, innerException) {
        }
    }
    [System.Serializable]
    internal class WriteException : System.Exception {
        public WriteException() {
        }
        public WriteException(string message) : base(message) {
        }
        public WriteException(string message, System.Exception innerException) : base(message, innerException) {
        }
    }
    /// <summary>
    /// Value and ToString both read ParsedValue, so they reflect the most recent Parse or
    /// Initialize.
    /// </summary>
    internal class BooleanAttribute : XmlAttribute {
        protected bool ParsedValue;
        public BooleanAttribute(XmlLoader owner) : base(owner) {
        }
        public BooleanAttribute(XmlLoader owner, string value) : base(owner, value) {
        }
        public BooleanAttribute(XmlLoader owner, string value, bool required) : base(owner, value, required) {
        }
        protected override void Parse(string value) {
            // Null or empty text counts as false rather than as an error.
            if (value == null || value.Length == 0) {
                Initialize();
                return;
            }
            // bool.Parse ignores case and surrounding whitespace, so " TRUE " gives true, while
            // text such as "yes" or "1" throws FormatException.
            ParsedValue = bool.Parse(value);
        }
        protected override void Initialize() {
            ParsedValue = false;
        }
        public bool Value {
            get {
                return ParsedValue;
            }
        }
        /// <summary>
        /// This gives "True" or "False", which bool.Parse reads back to the same value.
        /// </summary>
        public override string ToString() {
            return ParsedValue.ToString();
        }
    }
}
