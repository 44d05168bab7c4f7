namespace SpreaderToolbox.Core.XmlParser
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;

    public class XmlContentPage
    {
        public string Header { get; set; } = string.Empty;

        public string Body { get; set; } = string.Empty;
    }

    public class XmlContentPages
    {
        public IList<XmlContentPage> Content { get; set; } = new List<XmlContentPage>();
    }

    public class XmlWhatsNewContent
    {
        public string Content { get; set; } = string.Empty;
    }

    /// <summary>
    /// Reads the app's localised XML texts (embedded resources): each <c>language</c> element
    /// (attribute <c>code</c>, e.g. "en") holds the texts of one language; English is the fallback.
    /// </summary>
    public interface IXmlParserService
    {
        /// <summary>
        /// The pages (<c>page</c> with <c>header</c> and <c>body</c>) of the named resource.
        /// </summary>
        XmlContentPages ParseContentPageForCurrentLanguage(string resourceName, Assembly assembly);

        /// <summary>
        /// The "What's new" text of this version.
        /// </summary>
        XmlWhatsNewContent ParseWhatsNewForCurrentLanguage();
    }

    public class XmlParserService : IXmlParserService
    {
        public const string WHATS_NEW_RESOURCE = "SpreaderToolbox.Resources.whats_new.xml";
        private const string FALLBACK_LANGUAGE = "en";

        public XmlContentPages ParseContentPageForCurrentLanguage(string resourceName, Assembly assembly)
        {
            var language = LoadLanguage(resourceName, assembly);
            return new XmlContentPages
            {
                Content = language.Elements("page")
                    .Select(p => new XmlContentPage { Header = Text(p.Element("header")), Body = Text(p.Element("body")) })
                    .ToList()
            };
        }

        public XmlWhatsNewContent ParseWhatsNewForCurrentLanguage()
        {
            var language = LoadLanguage(WHATS_NEW_RESOURCE, typeof(XmlParserService).Assembly);
            return new XmlWhatsNewContent { Content = Text(language) };
        }

        /// <exception cref="ArgumentException">The resource does not exist or has no texts in the current or fallback language.</exception>
        private static XElement LoadLanguage(string resourceName, Assembly assembly)
        {
            using var stream = assembly.GetManifestResourceStream(resourceName)
                ?? throw new ArgumentException($"No resource {resourceName} in {assembly.GetName().Name}", nameof(resourceName));
            var root = XDocument.Load(stream).Root!;
            var languages = root.Elements("language").ToList();
            return languages.FirstOrDefault(l => (string?)l.Attribute("code") == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                ?? languages.FirstOrDefault(l => (string?)l.Attribute("code") == FALLBACK_LANGUAGE)
                ?? throw new ArgumentException($"No texts in {resourceName}", nameof(resourceName));
        }

        private static string Text(XElement? element) =>
            string.Join("\n", (element?.Value ?? string.Empty).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0));
    }
}
