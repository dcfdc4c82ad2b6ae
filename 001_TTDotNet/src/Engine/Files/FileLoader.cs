using System.Xml;

namespace TTDotNet.Engine.Files
{
    /// <summary>
    /// Base of the XML data loaders. Opens the file and leaves the reader on the root element,
    /// so a subclass starts with ReadStartElement on the root.
    /// </summary>
    public abstract class FileLoader
    {
        /// <summary>
        /// Skips whitespace and comments, so the subclasses see only elements.
        /// </summary>
        protected XmlReader reader;

        /// <summary>
        /// The path is relative to the working folder; a missing file throws here.
        /// </summary>
        protected FileLoader(string path)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;

            reader = XmlReader.Create(path, settings);
            reader.MoveToContent();
        }
    }
}
