// Stand-in for the Microsoft.mshtml interop (the Internet Explorer document behind WPF's WebBrowser),
// which is not served here. Only what WelraDex calls: a document that holds its elements by id, and
// elements that hold their attributes.
using System;
using System.Collections.Generic;

namespace mshtml
{
    /// <summary>
    /// The page shown in a WebBrowser (WebBrowser.Document): its elements, found by id.
    /// </summary>
    public class HTMLDocument
    {
        private readonly Dictionary<string, IHTMLElement> elements = new Dictionary<string, IHTMLElement>();

        /// <summary>
        /// The element with this id, or null when the page has none.
        /// </summary>
        public IHTMLElement getElementById(string v)
        {
            elements.TryGetValue(v, out IHTMLElement element);
            return element;
        }

        /// <summary>
        /// Stand-in only (Internet Explorer parses the page instead): puts an element with this id in the document.
        /// </summary>
        public IHTMLElement AddElement(string id)
        {
            var element = new HTMLElement(id);
            elements[id] = element;
            return element;
        }
    }

    /// <summary>
    /// An element of the page.
    /// </summary>
    public interface IHTMLElement
    {
        /// <summary>
        /// The element's id.
        /// </summary>
        string id { get; }

        /// <summary>
        /// The attribute's value, or null when the element has none. Dynamic, as the embedded interop type answers.
        /// </summary>
        dynamic getAttribute(string strAttributeName, int lFlags = 0);

        /// <summary>
        /// Sets the attribute's value.
        /// </summary>
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1);
    }

    /// <summary>
    /// Stand-in only: an element holding its attributes (names are not case-sensitive, as in Internet Explorer).
    /// </summary>
    internal class HTMLElement : IHTMLElement
    {
        private readonly Dictionary<string, object> attributes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public HTMLElement(string id)
        {
            this.id = id;
        }

        public string id { get; }

        public dynamic getAttribute(string strAttributeName, int lFlags = 0)
        {
            attributes.TryGetValue(strAttributeName, out object value);
            return value;
        }

        public void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1)
        {
            attributes[strAttributeName] = AttributeValue;
        }
    }
}
